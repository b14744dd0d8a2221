using System;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Base of the transport layers that wrap another transport (acknowledgements, message framing).
    /// Connection handling goes to the wrapped transport, and its connect and disconnect events are
    /// the decorator's own, so a pad subscribing to the outermost layer hears them.
    /// </summary>
    public abstract class TransportDecorator : PinPadTransport, ITransportDecorator
    {
        protected TransportDecorator(IPinPadTransport transport)
        {
            Transport = transport;
        }

        public IPinPadTransport Transport { get; set; }

        /// <summary>
        /// Frames each message this layer writes and strips the frame of each message it reads;
        /// null leaves the bytes as they are.
        /// </summary>
        public IMessageWrapper MessageWrapper { get; set; }

        public Type BaseTransportType => Transport.TransportType;

        public override Guid RequestId => Transport.RequestId;

        public override event EventHandler<EventArgs> PinPadConnected
        {
            add { Transport.PinPadConnected += value; }
            remove { Transport.PinPadConnected -= value; }
        }

        public override event EventHandler<EventArgs> PinPadDisconnected
        {
            add { Transport.PinPadDisconnected += value; }
            remove { Transport.PinPadDisconnected -= value; }
        }

        public override void PurgeInBuffer()
        {
            Transport.PurgeInBuffer();
        }

        public override void PurgeOutBuffer()
        {
            Transport.PurgeOutBuffer();
        }

        public override void ReopenConnection()
        {
            Transport.ReopenConnection();
        }

        public override bool Connect()
        {
            return Transport.Connect();
        }

        public override void StopConnection()
        {
            Transport.StopConnection();
        }
    }
}
