using System.Net;
using System.Net.Sockets;

namespace TriPos.Shared.Interfaces
{
    /// <summary>
    /// The socket calls the PIN pad transports make, so a transport can be given a socket that is
    /// already connected or one a test stands in for.
    /// </summary>
    public interface ISocket
    {
        Socket Socket { get; }

        bool Connected { get; }

        int Available { get; }

        int ReceiveTimeout { get; set; }

        void Connect(EndPoint remoteEndPoint, int timeout);

        int Receive(byte[] buffer);

        int Send(byte[] buffer);

        void Shutdown(SocketShutdown how);

        void Disconnect(bool reuseSocket);
    }
}
