/*
 * Opens a socket listener on a port until cancelled, and closes it synchronously.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TriPos.PinPads.Common
{
    public interface ISocketListener
    {
        Task OpenSocketListenerAsync(int port, CancellationToken cancellationToken);

        void CloseSocketListener();
    }
}
