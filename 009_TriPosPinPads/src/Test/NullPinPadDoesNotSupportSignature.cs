/*
 * A test pin pad that keeps NullPinPad's behaviour except that it reports no signature entry and
 * its own pad type. It uses a per-class serial number, which it also stamps on a null transport as
 * that transport's Id.
 */
using System;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Test
{
    /// <summary>
    /// Fake pin pad like NullPinPad, but without signature capture.
    /// </summary>
    public class NullPinPadDoesNotSupportSignature : NullPinPad
    {
        /// <summary>
        /// Static, so the GUID is created once per process and every instance of this class reports
        /// the same serial number.
        /// </summary>
        private static readonly string serialNumber = Guid.NewGuid().ToString();

        public override PinPadType Type
        {
            get { return PinPadType.NullDoesNotSupportSignature; }
        }

        public NullPinPadDoesNotSupportSignature() : this(PinPadTransportFactory.CreateNullTransport()) {}

        public NullPinPadDoesNotSupportSignature(IPinPadTransport transport)
            : base(transport)
        {
            CanDoSignatureEntry = false;
            SerialNumber = serialNumber;
            if (transport is NullPinPadTransport)
            {
                ((NullPinPadTransport)transport).Id = SerialNumber;
            }
        }
    }
}
