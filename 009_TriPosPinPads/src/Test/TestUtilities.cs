/*
 * Provides two in-memory PinPadTransport implementations for tests that need a pinpad object
 * without a real device. Their writes and reads complete at once with no data. Connect only sets a
 * connection flag and calls the base class's OnPinPadConnected. VirtualPinPadTransport identifies
 * its connection by EndpointBaseUrl and NullPinPadTransport by Id, and IsSameConnection compares
 * those values; StopConnection clears the flag again.
 */
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Test
{
    using System.Threading;
    using System.Threading.Tasks;

    internal class VirtualPinPadTransport : PinPadTransport
    {
        /// <summary>
        /// This flag is the only connection state. Connect sets it to true, StopConnection sets it
        /// to false, and IsConnected reports it directly.
        /// </summary>
        private bool isConnected = false;

        public string EndpointBaseUrl { get; set; }

        public VirtualPinPadTransport() : base(0)
        {
        }

        /// <summary>
        /// The address becomes EndpointBaseUrl, which is the value IsSameConnection compares.
        /// receivePacketDelay is passed on to the base constructor through the single-argument
        /// overload.
        /// </summary>
        public VirtualPinPadTransport(
            string address,
            int port,
            int receivePacketDelay = 0) : this(receivePacketDelay)
        {
            this.EndpointBaseUrl = address;
        }

        public VirtualPinPadTransport(int receivePacketDelay) : base(receivePacketDelay)
        {
        }

        public override bool IsConnected
        {
            get { return this.isConnected; }
        }

        /// <summary>
        /// Equal URLs match, including two null URLs, so two instances built with the parameterless
        /// constructor count as the same connection. A transport of any other type never matches.
        /// </summary>
        public override bool IsSameConnection(IPinPadTransport transport)
        {
            if (transport is VirtualPinPadTransport virtualTransport &&
                this.EndpointBaseUrl == virtualTransport.EndpointBaseUrl)
            {
                return true;
            }

            return false;
        }

        public override Task WritePacketAsync(byte[] data, bool waitForAck)
        {
            //Do absolutely nothing, as the Virtual PinPad will automatically respond to every command you give it.
            return Task.FromResult(0);
        }      

        public override Task WritePacketAsync(byte[] data, bool waitForAck, CancellationToken cancellationToken)
        {
            //Do absolutely nothing, as the Virtual PinPad will automatically respond to every command you give it.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns a completed task holding null, so a caller awaiting a packet gets null
        /// immediately instead of waiting out the timeout.
        /// </summary>
        public override Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true)
        {
            //Do absolutely nothing, as the Virtual PinPad will automatically respond to every command you give it.
            return Task.FromResult<byte[]>(null);
        }

        public override void ReopenConnection()
        {
            //Do nothing
        }

        public override void PurgeInBuffer()
        {
            //Do nothing
        }

        public override void PurgeOutBuffer()
        {
            //Do nothing
        }

        public override bool Connect()
        {
            //Just need to raise the connected event to notify the pinpad object that we are "connected".
            this.ReadPacketAsync(0, true).GetAwaiter().GetResult();
            this.WritePacketAsync((byte[])null, false);

            // The flag is set before OnPinPadConnected is called, so anything reached from that
            // call already sees IsConnected as true.
            this.isConnected = true;
            this.OnPinPadConnected();

            return this.isConnected;
        }

        public override void StopConnection()
        {
            this.isConnected = false;
        }
    }

    internal class NullPinPadTransport : PinPadTransport
    {
        public NullPinPadTransport() : base(0)
        {
        }

        public NullPinPadTransport(int receivePacketDelay) : base(receivePacketDelay)
        {
        }

        public string Id { get; set; }

        private bool isConnected = false;

        public override bool IsConnected
        {
            get { return this.isConnected; }
        }

        /// <summary>
        /// Ids are compared with string equality, so two instances whose Id was never set both hold
        /// null and match each other.
        /// </summary>
        public override bool IsSameConnection(IPinPadTransport transport)
        {
            if (transport is NullPinPadTransport nullTransport &&
                this.Id == nullTransport.Id)
            {
                return true;
            }

            return false;
        }

        public override Task WritePacketAsync(byte[] data, bool waitForAck)
        {
            return Task.FromResult(0);
        }

        public override Task WritePacketAsync(byte[] data, bool waitForAck, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public override Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true)
        {
            return Task.FromResult<byte[]>(null);
        }

        public override void ReopenConnection()
        {
            throw new System.NotImplementedException();
        }

        public override void PurgeInBuffer()
        {
            throw new System.NotImplementedException();
        }

        public override void PurgeOutBuffer()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Unlike the virtual transport, this does not block on the read. Both calls return
        /// already-completed tasks, though, so the sequence still finishes before the flag is set.
        /// </summary>
        public override bool Connect()
        {
            //Just need to raise the connected event to notify the pinpad object that we are "connected".
            this.ReadPacketAsync(0, true);
            this.WritePacketAsync((byte[])null, false);

            this.isConnected = true;
            this.OnPinPadConnected();

            return this.isConnected;
        }

        /// <summary>
        /// Only clears the flag, with no disconnect notification, so observers learn of the change
        /// only by reading IsConnected.
        /// </summary>
        public override void StopConnection()
        {
            this.isConnected = false;
        }
    }
}
