/*
 * Adapts a System.Net.Sockets.Socket to ISocket by passing each member straight to the wrapped
 * socket; the only added logic is a connect with a time limit. The wrapped Socket is exposed so
 * that other code, such as NetworkStreamWrapper, can build a stream over the same connection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using TriPos.Shared.Interfaces;

namespace TriPos.Shared.Wrappers
{
    /// <summary>
    /// ISocket over a System.Net.Sockets.Socket.
    /// </summary>
    public class SocketWrapper : ISocket
    {
        public SocketWrapper(Socket socket)
        {
            Socket = socket;
        }

        /// <summary>
        /// Creates and wraps a new, unconnected socket. Connect has to succeed before Send and
        /// Receive can move data.
        /// </summary>
        public SocketWrapper(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
            : this(new Socket(addressFamily, socketType, protocolType))
        {
        }

        public Socket Socket { get; }

        public bool Connected => Socket.Connected;

        public int Available => Socket.Available;

        public int ReceiveTimeout
        {
            get { return Socket.ReceiveTimeout; }
            set { Socket.ReceiveTimeout = value; }
        }

        /// <summary>
        /// Waits at most timeout milliseconds for the connection; a connect that does not finish in
        /// time closes the socket and throws TimeoutException.
        /// </summary>
        public void Connect(EndPoint remoteEndPoint, int timeout)
        {
            var result = Socket.BeginConnect(remoteEndPoint, null, null);
            // WaitOne with Timeout.Infinite (-1) waits without limit, and a timeout of 0 only
            // checks whether the connect has already finished.
            if (!result.AsyncWaitHandle.WaitOne(timeout))
            {
                // Closing the socket ends the pending connect, so this wrapper cannot be used
                // again after a timeout.
                Socket.Close();
                throw new TimeoutException($"Could not connect to {remoteEndPoint} within {timeout} ms.");
            }
            // EndConnect finishes the attempt and rethrows any SocketException from a refused or
            // failed connection.
            Socket.EndConnect(result);
        }

        public int Receive(byte[] buffer)
        {
            return Socket.Receive(buffer);
        }

        public int Send(byte[] buffer)
        {
            return Socket.Send(buffer);
        }

        public void Shutdown(SocketShutdown how)
        {
            Socket.Shutdown(how);
        }

        public void Disconnect(bool reuseSocket)
        {
            Socket.Disconnect(reuseSocket);
        }
    }
}
