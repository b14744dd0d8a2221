using System.Net;
using System.Net.Sockets;

namespace TriPos.Shared.Extensions
{
    /// <summary>
    /// Static class to extend socket functionality.
    /// </summary>
    public static class SocketExtensions
    {
        /// <summary>
        /// Simple extension to connect to a Socket and not spin infinitely.
        /// </summary>
        /// <param name="socket">The socket to try to connect with.</param>
        /// <param name="endpoint">The EndPoint to attempt the connection.</param>
        /// <param name="timeout">How long in milliseconds to wait before deciding you can't connect and timing out.</param>
        /// <exception cref="SocketException"></exception>
        public static void Connect(this Socket socket, EndPoint endpoint, int timeout)
        {
            // Connecting asynchronously lets the wait below be bounded by the timeout instead of
            // the OS connect timeout.
            var result = socket.BeginConnect(endpoint, null, null);

            // The timeout is in milliseconds; -1 waits forever.
            if (result.AsyncWaitHandle.WaitOne(timeout, true))
            {
                // EndConnect rethrows any connect failure, such as a refused connection, as a
                // SocketException.
                socket.EndConnect(result);
            }
            else
            {
                // Closing aborts the pending connect. The socket cannot be reused afterwards.
                socket.Close();
                // Callers see a timeout as a SocketException with TimedOut, the same type as other
                // connect failures.
                throw new SocketException((int)SocketError.TimedOut);
            }
        }
    }
}
