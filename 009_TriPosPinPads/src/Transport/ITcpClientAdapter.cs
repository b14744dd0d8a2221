using System.Threading;
using System.Threading.Tasks;

namespace TriPos.PinPads.Transport
{
    // since TcpClient cannot be wrapped (not virtual or an interface)
    // reproduce the apis we use and wrap them (with "BufferedStream")
    public interface ITcpClientAdapter
    {
        /// <summary>
        /// Reading and writing take tokens so blocked network calls can be cancelled.
        /// </summary>
        Task WriteAsync(byte[] data, CancellationToken token);
        Task<byte[]> ReadAsync(CancellationToken token);
        void Close();
    }
}
