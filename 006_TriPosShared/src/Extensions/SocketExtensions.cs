/*
 * Gives Socket.Connect a millisecond timeout by starting an asynchronous connect and waiting on
 * its handle.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace TriPos.Shared.Extensions
{
    public static class SocketExtensions
    {
        public static void Connect(this Socket socket, EndPoint endpoint, int timeout)
        {
            IAsyncResult result = socket.BeginConnect(endpoint, null, null);

            bool success = result.AsyncWaitHandle.WaitOne(timeout, true);
            if (success)
            {
                // EndConnect completes the attempt and surfaces any connection error raised during
                // it.
                socket.EndConnect(result);
            }
            else
            {
                // Closing abandons the pending connect, so the socket cannot be reused after a
                // timeout.
                socket.Close();
                throw new SocketException(10060); // The code for a socket connect timeout
            }
        }

    }
}
