using System.IO;
using System.Net.Sockets;
using TriPos.Shared.Interfaces;

namespace TriPos.Shared.Wrappers
{
    /// <summary>
    /// Builds the network stream of a connected ISocket with the read and write timeouts set on
    /// this wrapper.
    /// </summary>
    public class NetworkStreamWrapper
    {
        private readonly ISocket socket;

        public NetworkStreamWrapper(ISocket socket)
        {
            this.socket = socket;
        }

        public int ReadTimeout { get; set; } = System.Threading.Timeout.Infinite;

        public int WriteTimeout { get; set; } = System.Threading.Timeout.Infinite;

        public Stream Instance => new NetworkStream(socket.Socket) { ReadTimeout = ReadTimeout, WriteTimeout = WriteTimeout };
    }
}
