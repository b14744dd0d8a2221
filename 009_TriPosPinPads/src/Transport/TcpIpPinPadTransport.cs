/*
 * Sends and receives raw byte packets over a TCP socket to a pin pad. Only the ISocket
 * constructors attach a live socket; the address and port constructors just record the endpoint.
 * Writes and reads each take a separate inherited semaphore, so one write and one read may overlap
 * but two writes or two reads cannot.
 */
using System;
using TriPos.PinPads.Exceptions;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TriPos.Shared.Interfaces;

namespace TriPos.PinPads.Transport;

/// <summary>
///     Tcp/IP Transport Implementation
///     Service side connects a Tcp/Ip tunnel with a
///     droid PinPad.
/// </summary>
internal class TcpIpPinPadTransport : IpPinPadTransport
{
    /// <summary>
    ///     C'Tor
    /// </summary>
    /// <param name="address"></param>
    /// <param name="port"></param>
    public TcpIpPinPadTransport(string address, int port) : this(address, port, 0)
    {
    }


    /// <summary>
    ///     C'Tor
    /// </summary>
    /// <param name="address"></param>
    /// <param name="port"></param>
    /// <param name="receivePacketDelay"></param>
    public TcpIpPinPadTransport(string address, int port, int receivePacketDelay) : base(receivePacketDelay)
    {
            // IPAddress.Parse accepts only literal IP text and throws FormatException on anything
            // else, including host names.
            SocketAddress = IPAddress.Parse(address);
            SocketPort = port;
        }

    /// <summary>
    /// </summary>
    /// <param name="port"></param>
    public TcpIpPinPadTransport(int port)
        : this(port, 0)
    {
    }

    /// <summary>
    /// </summary>
    /// <param name="port"></param>
    /// <param name="receivePacketDelay"></param>
    public TcpIpPinPadTransport(int port, int receivePacketDelay) : base(receivePacketDelay)
    {
        SocketPort = port;
    }

    /// <summary>
    /// </summary>
    /// <param name="socket"></param>
    public TcpIpPinPadTransport(ISocket socket)
        : this(socket, 0)
    {
    }

    /// <summary>
    /// </summary>
    /// <param name="socket"></param>
    /// <param name="receivePacketDelay"></param>
    public TcpIpPinPadTransport(ISocket socket, int receivePacketDelay) : base(receivePacketDelay)
    {
        // The stream is created for the socket before the connected notification is raised.
        Socket = socket;
        CreateStreamForSocket();

        OnPinPadConnected();
    }

    /// <inheritdoc />
    public override async Task WritePacketAsync(byte[] data, bool waitForAck)
    {
        if (Socket == null)
        {
            throw new PinPadException(PinPadErrorCode.Error,
                "TcpIpPinPadTransport is being used, but socket is null");
        }

        // Waits at most 3000 ms for the write lock, then fails with TimeoutException rather than
        // PinPadException.
        var gotLock = await StreamLock.WaitAsync(3000);
        if (!gotLock)
        {
            throw new System.TimeoutException("WritePacket - Cannot lock stream.");
        }
        try
        {
            // Both buffers are purged before sending, dropping stale bytes from an earlier
            // exchange; waitForAck is not consulted here.
            PurgeInBuffer();
            PurgeOutBuffer();
            Socket.Send(data);
        }
        catch (Exception e)
        {
            // Any failure, including one from the purges, is rethrown as PinPadException carrying
            // the original type name and message.
            throw new PinPadException(PinPadErrorCode.Error, $"{e.GetType()}: {e.Message}");
        }
        finally
        {
            StreamLock.Release();
        }
    }

    /// <inheritdoc />
    public override async Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true)
    {
        if (Socket == null)
        {
            throw new PinPadException(PinPadErrorCode.Error,
                "TcpIpPinPadTransport is being used, but socket is null");
        }


        // Reads lock ReadStreamLock, not StreamLock, so a pending read does not block writes.
        var gotLock = await ReadStreamLock.WaitAsync(3000);
        if (!gotLock)
        {
            throw new System.TimeoutException("ReadPacket - Cannot lock stream.");
        }
        byte[] packet;
        try
        {
            Socket.ReceiveTimeout = timeout;
            var buffer = new byte[2048];
            // A single Receive call returns whatever has arrived, up to 2048 bytes; a longer
            // message takes several calls.
            var index = Socket.Receive(buffer);

            // The result is trimmed to the received count, e.g. 37 bytes gives a 37-byte array,
            // and 0 gives an empty one.
            packet = new byte[index];
            Array.Copy(buffer, packet, packet.Length);
        }
        catch (SocketException se)
        {
            // Only a timed-out socket error becomes TimeoutException; other SocketExceptions
            // propagate unchanged, skipping the generic catch below.
            if (se.SocketErrorCode == SocketError.TimedOut)
            {
                throw new System.TimeoutException();
            }

            throw;
        }
        catch (Exception e)
        {
            throw new PinPadException(PinPadErrorCode.Error, $"{e.GetType()}: {e.Message}");
        }
        finally
        {
            ReadStreamLock.Release();
        }

        // The optional delay runs after the read lock is released, so other readers are not held
        // up by it.
        if (packet != null && ReceivePacketDelay > 0)
        {
            await Task.Delay(ReceivePacketDelay);
        }

        return packet;
    }
}
