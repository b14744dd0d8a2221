/*
 * A test pin pad like NullPinPad that changes its pad type, the kind of card data its card entry
 * yields, and its serial number, which also becomes the Id of a null transport.
 */
using System;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Test
{
    /// <summary>
    /// Fake pin pad like NullPinPad whose card entry returns encrypted contactless MSD card data.
    /// </summary>
    public class NullPinPadReturnsEncryptedContactlessMsd : NullPinPad
    {
        /// <summary>
        /// One GUID per process for this class, so every instance reports the same serial number
        /// while the process runs.
        /// </summary>
        private static readonly string serialNumber = Guid.NewGuid().ToString();

        public override PinPadType Type
        {
            get { return PinPadType.NullReturnsEncryptedContactlessMsd; }
        }

        public NullPinPadReturnsEncryptedContactlessMsd() : this(PinPadTransportFactory.CreateNullTransport()) {}

        public NullPinPadReturnsEncryptedContactlessMsd(IPinPadTransport transport)
            : base(transport)
        {
            PinPadCardInputType = NullPinPadCardInputType.EncryptedContactlessMagneticStripeCardData;
            SerialNumber = serialNumber;
            if (transport is NullPinPadTransport)
            {
                ((NullPinPadTransport)transport).Id = SerialNumber;
            }
        }
    }
}
