/*
 * Builds the PinPadTransport for a PIN pad type and connection kind: socket, local port number, IP
 * address and port, or serial COM settings. Each Create overload first sends any type whose name
 * contains "null" to NullPinPadTransport, then switches on the type to pick a raw transport and,
 * for most types, wraps it in AckedTransportDecorator and an outer message decorator. Each
 * transport returned gets BinaryPackets from BinaryPacketProvider for that type. Some type and
 * connection pairs throw instead of returning.
 */
using System;
using TriPos.PinPads.Test;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Interfaces;

namespace TriPos.PinPads.Transport
{
    public class PinPadTransportFactory
    {
        public static PinPadTransport CreateNullTransport()
        {
            return new NullPinPadTransport();
        }

        public static PinPadTransport CreateVirtualTransport()
        {
            return new VirtualPinPadTransport();
        }

        public static PinPadTransport Create(PinPadType type, ISocket socket)
        {
            // The socket is checked before the null-type test, so a null socket throws even for
            // null types.
            socket.ThrowIfArgIsNull(nameof(socket));

            if (IsNullPinPadType(type))
            {
                PinPadTransport transport = CreateNullTransport();
                transport.BinaryPackets = BinaryPacketProvider.Instance.GetBinaryPackets(type);

                return transport;
            }

            switch (type)
            {
                // A socket cannot carry a virtual PIN pad; only the address overload builds one
                // with a host.
                case PinPadType.Virtual:
                    throw new PinPadDriverException(
                        "The virtual PIN pad requires an address. COM ports are invalid for initializing a virtual PIN pad.");
                // These types have no socket transport in this overload and throw
                // NotImplementedException.
                case PinPadType.Serial:
                case PinPadType.USBSerial:
                case PinPadType.Verix:
                case PinPadType.VerixV:
                    {
                        throw new NotImplementedException();
                    }
                default:
                    {
                        // Any other type wraps the given socket; PacketLengthIncludedInPacket is
                        // true only for Demo.
                        var transport = new IpPinPadTransport(socket);
                        transport.BinaryPackets = BinaryPacketProvider.Instance.GetBinaryPackets(type);
                        transport.PacketLengthIncludedInPacket = IncludePacketLengthInPacket(type);
                        return transport;
                    }
            }
        }

        /// <summary>
        /// Create a concrete stream transport based on the PIN pad type
        /// </summary>
        /// <param name="type">The type of pin pad to create the transport for</param>
        /// <param name="port">The port number used for the connection</param>
        /// <returns></returns>
        public static PinPadTransport Create(PinPadType type, int port)
        {
            PinPadTransport transport;
            if (IsNullPinPadType(type))
            {
                transport = CreateNullTransport();
                transport.BinaryPackets = BinaryPacketProvider.Instance.GetBinaryPackets(type);

                return transport;
            }

            // Unlike the socket overload, Verix and VerixV fall to the default case here.
            switch (type)
            {
                case PinPadType.Serial:
                case PinPadType.USBSerial:
                    {
                        throw new NotImplementedException();
                    }
                case PinPadType.Virtual:
                    // The port number is not passed to the virtual transport.
                    transport = new VirtualPinPadTransport();
                    break;
                default:
                    {
                        // The cast reaches PacketLengthIncludedInPacket through the variable
                        // declared as PinPadTransport.
                        transport = new IpPinPadTransport(port);
                        ((IpPinPadTransport)transport).PacketLengthIncludedInPacket =
                            IncludePacketLengthInPacket(type);
                        break;
                    }
            }

            // Shared by both non-throwing cases, so it runs once after the switch.
            transport.BinaryPackets = BinaryPacketProvider.Instance.GetBinaryPackets(type);

            return transport;
        }

        /// <summary>
        /// Create a concrete stream transport based on the PIN pad type
        /// </summary>
        /// <param name="type">The type of pin pad to create the transport for</param>
        /// <param name="address">The IP address of the pin pad</param>
        /// <param name="port">The TCP port of the pin pad</param>
        /// <returns></returns>
        public static PinPadTransport Create(PinPadType type, string address, int port)
        {
            // Checked before the null-type test, so null types still need a non-blank address.
            address.ThrowIfArgIsNullOrWhiteSpace(nameof(address));

            PinPadTransport transport;

            if (IsNullPinPadType(type))
            {
                transport = CreateNullTransport();
                transport.BinaryPackets = BinaryPacketProvider.Instance.GetBinaryPackets(type);

                return transport;
            }

            switch (type)
            {
                case PinPadType.Serial:
                case PinPadType.USBSerial:
                    {
                        // SmartTcpClientTransport parses the address with IPAddress.Parse, so a
                        // host name rather than an IP literal throws FormatException; 100 is its
                        // receive-packet delay in milliseconds. Serial types over TCP get the raw
                        // transport with no ack or message decorator.
                        transport = new SmartTcpClientTransport(address, port, 100, new PacketProtocol(0));

                        break;
                    }
                case PinPadType.Virtual:
                    transport = new VirtualPinPadTransport(address, port, 0);
                    break;
                case PinPadType.Verix:
                case PinPadType.VerixV:
                    {
                        // Innermost is the TCP transport with a delimited framing protocol, then
                        // ack handling, then delimited message handling outermost.
                        var transportBase = new SmartTcpClientTransport(address, port, 100, new DelimitedPacketProtocol(0, null));

                        var transportAcked = new AckedTransportDecorator(transportBase);
                        transport = new DelimitedMessageTransportDecorator(transportAcked);

                        break;
                    }
                default:
                    {
                        // Other types frame by length prefix, and both decorators get a
                        // LengthPrefixMessageWrapper so they wrap messages the same way.
                        var transportBase = new SmartTcpClientTransport(address, port, 100, new LengthPrefixPacketProtocol(0));

                        var transportAcked = new AckedTransportDecorator(transportBase)
                        {
                            MessageWrapper = new LengthPrefixMessageWrapper()
                        };


                        transport = new DelimitedMessageTransportDecorator(transportAcked)
                        {
                            MessageWrapper = new LengthPrefixMessageWrapper()
                        };

                        break;
                    }
            }

            transport.BinaryPackets = BinaryPacketProvider.Instance.GetBinaryPackets(type);

            return transport;
        }

        public static PinPadTransport Create(PinPadType type, string port, int baudRate, System.IO.Ports.Parity parity,
            int dataBits, System.IO.Ports.StopBits stopBits, System.IO.Ports.Handshake handshake, string model = null)
        {
            PinPadTransport transport;

            if (IsNullPinPadType(type))
            {
                transport = CreateNullTransport();
                transport.BinaryPackets = BinaryPacketProvider.Instance.GetBinaryPackets(type);

                return transport;
            }

            // Fetched once so the same packets go to the framing protocol and, at the end, to the
            // transport.
            var binaryPackets = BinaryPacketProvider.Instance.GetBinaryPackets(type);
            switch (type)
            {
                case PinPadType.Virtual:
                    throw new PinPadDriverException(
                        "The virtual PIN pad requires an address. COM ports are invalid for initializing a virtual PIN pad.");
                case PinPadType.Demo:
                    // Demo, Verix/VerixV and the non-e355 default all build this same serial,
                    // acked, delimited chain.
                    var demoSerialPort = new SerialClientTransport(port, baudRate, parity, dataBits, stopBits, handshake, 100, new DelimitedPacketProtocol(0, binaryPackets: binaryPackets));
                    var demoTransport = new AckedTransportDecorator(demoSerialPort);
                    transport = new DelimitedMessageTransportDecorator(demoTransport);
                    break;
                case PinPadType.Verix:
                case PinPadType.VerixV:
                    var verixSerialPort = new SerialClientTransport(port, baudRate, parity, dataBits, stopBits, handshake, 100, new DelimitedPacketProtocol(0, binaryPackets: binaryPackets));
                    var verixTransport = new AckedTransportDecorator(verixSerialPort);
                    transport = new DelimitedMessageTransportDecorator(verixTransport);
                    break;
                case PinPadType.Serial:
                    {
                        // Plain serial pads get SerialPinPadTransport directly, with no
                        // decorators.
                        transport = new SerialPinPadTransport(port, baudRate, parity, dataBits, stopBits, handshake, 100);
                        break;
                    }
                default:
                    // Case-insensitive substring test: a model of "X-E355" lowercases to "x-e355"
                    // and matches; a null model always takes the delimited branch.
                    if (model != null && model.ToLower().Contains("e355"))
                    {
                        // e355 models use the MUX framing protocol with 4096 as its argument and
                        // MUX wrappers on both the ack and message layers.
                        var muxSerialPort = new SerialClientTransport(port, baudRate, parity, dataBits, stopBits, handshake, 100, new MUXPacketProtocol(4096));
                        var muxTransport = new AckedTransportDecorator(muxSerialPort)
                        {
                            MessageWrapper = new MUXMessageWrapper()
                        };
                        transport = new MuxMessageTransportDecorator(muxTransport);
                    }
                    else
                    {
                        var serialPort = new SerialClientTransport(port, baudRate, parity, dataBits, stopBits, handshake, 100, new DelimitedPacketProtocol(0, binaryPackets: binaryPackets));
                        var ackTransport = new AckedTransportDecorator(serialPort);
                        transport = new DelimitedMessageTransportDecorator(ackTransport);
                    }

                    break;
            }
            transport.BinaryPackets = binaryPackets;
            return transport;
        }

        public static bool IsNullPinPadType(PinPadType type)
        {
            // Matches by enum name, so any member whose name contains "null" in any case counts;
            // an undefined numeric value formats as digits and never matches.
            return type.ToString().ToLower().Contains("null");
        }
        public static bool IncludePacketLengthInPacket(PinPadType type)
        {
            // Only Demo returns true; every other type returns false.
            switch (type)
            {
                case (PinPadType.Demo):
                    return true;
            }

            return false;
        }
    }
}
