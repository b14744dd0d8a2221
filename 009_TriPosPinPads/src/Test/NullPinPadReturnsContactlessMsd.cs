/*
 * A test pin pad like NullPinPad whose only changes are its pad type, the card input type it hands
 * back on card entry, and a per-class serial number.
 */
using System;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Test
{
    /// <summary>
    /// Fake pin pad like NullPinPad whose card entry returns contactless MSD card data in the clear.
    /// </summary>
    public class NullPinPadReturnsContactlessMsd : NullPinPad
    {
        private static readonly string serialNumber = Guid.NewGuid().ToString();

        public override PinPadType Type
        {
            get { return PinPadType.NullReturnsContactlessMsd; }
        }

        public NullPinPadReturnsContactlessMsd() : this(PinPadTransportFactory.CreateNullTransport()) {}

        public NullPinPadReturnsContactlessMsd(IPinPadTransport transport)
            : base(transport)
        {
            PinPadCardInputType = NullPinPadCardInputType.ContactlessMagneticStripeCardData;
            SerialNumber = serialNumber;
            // Only a NullPinPadTransport gets the serial number as its Id; any other transport
            // passed in is left as it is.
            if (transport is NullPinPadTransport)
            {
                ((NullPinPadTransport)transport).Id = SerialNumber;
            }
        }
    }
}
