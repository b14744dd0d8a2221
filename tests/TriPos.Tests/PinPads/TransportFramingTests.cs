/*
 * Checks the PIN pad wire framing end to end. Frame and Read play the device over a loopback
 * socket while the transport from PinPadTransportFactory writes, acknowledges and reads packets.
 * Two more tests feed bytes straight into DelimitedPacketProtocol and MUXPacketProtocol. Frame
 * gives both the bytes the transport must send and the device input, and MuxAckFrame computes its
 * own CRC so a frame can be made valid or broken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using Xunit;

namespace TriPos.Tests.PinPads
{
    /// <summary>The TCP transport stack the factory builds (length prefix, STX/ETX/LRC, ACK) against a loopback socket.</summary>
    public class TransportFramingTests
    {
        /// <summary>
        /// Lays out [length high, length low][STX][payload][ETX][LRC]. The length counts the
        /// payload plus STX, ETX and LRC, so "01.0000" (7 bytes) gives a 12-byte frame that starts
        /// 0x00 0x0A.
        /// </summary>
        private static byte[] Frame(string payload, bool goodLrc = true)
        {
            var data = Encoding.ASCII.GetBytes(payload);
            var framed = new byte[data.Length + 5];
            framed[0] = (byte)((data.Length + 3) >> 8);
            framed[1] = (byte)(data.Length + 3);
            framed[2] = 0x02;
            data.CopyTo(framed, 3);
            framed[framed.Length - 2] = 0x03;
            byte lrc = 0;
            // The LRC is the XOR of the payload and the ETX, leaving out the length prefix and the
            // STX.
            for (var i = 3; i < framed.Length - 1; i++)
            {
                lrc ^= framed[i];
            }
            // Inverting every bit means a bad LRC can never equal the good one.
            framed[framed.Length - 1] = goodLrc ? lrc : (byte)(lrc ^ 0xFF);
            return framed;
        }

        /// <summary>
        /// Loops because one NetworkStream.Read may return fewer bytes than asked for.
        /// </summary>
        private static byte[] Read(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                read += stream.Read(buffer, read, count - read);
            }
            return buffer;
        }

        [Fact]
        public async Task Written_packet_is_framed_and_acked_and_a_received_packet_is_unframed_and_acked()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var transport = PinPadTransportFactory.Create(PinPadType.IngenicoUpp, "127.0.0.1", port);
                Assert.True(transport.Connect());
                using (var server = listener.AcceptTcpClient())
                {
                    var stream = server.GetStream();

                    // The write task is held and not awaited, so this side can first read the
                    // frame and send the ACK the write waits for.
                    var write = transport.WritePacketAsync(Encoding.ASCII.GetBytes("01.0000"), true);
                    Assert.Equal(Frame("01.0000"), Read(stream, 12));
                    // An ACK carries only the length prefix: length 1, then the 0x06 byte, with no
                    // STX, ETX or LRC.
                    stream.Write(new byte[] { 0, 1, 0x06 }, 0, 3);
                    await write;

                    var reply = Frame("01.1");
                    stream.Write(reply, 0, reply.Length);
                    // The payload comes back without its prefix, STX, ETX or LRC, and the
                    // transport then has to send the same bare ACK.
                    var received = await transport.ReadPacketAsync(5000, true);
                    Assert.Equal("01.1", Encoding.ASCII.GetString(received));
                    Assert.Equal(new byte[] { 0, 1, 0x06 }, Read(stream, 3));

                    var corrupt = Frame("01.1", goodLrc: false);
                    stream.Write(corrupt, 0, corrupt.Length);
                    // A frame whose LRC does not match makes ReadPacketAsync throw instead of
                    // returning the payload.
                    await Assert.ThrowsAsync<ArgumentException>(() => transport.ReadPacketAsync(5000, true));
                }

                // The device closing the connection stops the transport through its own reader (a zero-byte read); a stop
                // from here as well would race that one.
                for (var i = 0; i < 40 && transport.IsConnected; i++)
                {
                    // Leaving the using block closed the device socket. This allows at most 40
                    // waits of 250 ms (about 10 seconds) for the transport to see the close.
                    await Task.Delay(250);
                }

                Assert.False(transport.IsConnected);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void Delimited_packet_starting_right_after_the_previous_packets_late_lrc_is_received()
        {
            var received = new List<string>();
            // Each message arrives as STX, payload, ETX and LRC, so reading from index 1 for
            // m.Length - 3 bytes leaves just the payload.
            var protocol = new DelimitedPacketProtocol(0, null) { MessageArrived = m => received.Add(Encoding.ASCII.GetString(m, 1, m.Length - 3)) };
            var first = Frame("01.0").Skip(2).ToArray();
            var second = Frame("01.1").Skip(2).ToArray();

            // The first chunk ends one byte short, before its LRC. The next chunk opens with that
            // LRC and then holds the whole second frame, so one call must finish one frame and
            // parse the next.
            protocol.DataReceived(first.Take(first.Length - 1).ToArray());
            protocol.DataReceived(new[] { first.Last() }.Concat(second).ToArray());

            Assert.Equal(new[] { "01.0", "01.1" }, received);
        }

        private static byte[] MuxAckFrame(byte channel, bool goodCrc = true)
        {
            var frame = new byte[] { 0xFF, 0x5A, 0x61, channel, 0, 0 };
            // Reflected CRC-16, computed bit by bit with polynomial 0x8408, starting at 0xFFFF
            // with no final XOR. It is stored high byte first.
            var crc = 0xFFFF;
            for (var i = 0; i < 4; i++)
            {
                var x = (crc & 0xFF) ^ frame[i];
                for (var j = 0; j < 8; j++)
                {
                    x = (x & 1) != 0 ? (x >> 1) ^ 0x8408 : x >> 1;
                }
                crc = (crc >> 8) ^ x;
            }
            frame[4] = (byte)(crc >> 8);
            // A bad CRC inverts only the low byte and leaves the high byte correct.
            frame[5] = (byte)(goodCrc ? crc : ~crc);
            return frame;
        }

        [Fact]
        public void Mux_frame_after_stray_bytes_and_a_frame_with_a_bad_crc_is_received()
        {
            var received = new List<byte[]>();
            var protocol = new MUXPacketProtocol(4096) { MessageArrived = received.Add };

            protocol.DataReceived(new byte[] { 0x00, 0x01 }.Concat(MuxAckFrame(1, goodCrc: false)).Concat(MuxAckFrame(2)).ToArray());

            // Only the good channel-2 frame is delivered, byte for byte as built, after the stray
            // bytes and the frame with the bad CRC.
            Assert.Equal(new[] { MuxAckFrame(2) }, received);
        }
    }
}
