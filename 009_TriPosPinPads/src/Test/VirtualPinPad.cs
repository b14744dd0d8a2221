using System;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Test
{
    /// <summary>
    /// Pad of the VirtualNoOp driver: every command is a no-op answered from the same canned test
    /// data as NullPinPad, whatever transport it is given.
    /// </summary>
    public class VirtualPinPad : NullPinPad
    {
        private static readonly string serialNumber = Guid.NewGuid().ToString();

        public override PinPadType Type
        {
            get { return PinPadType.VirtualNoOp; }
        }

        public VirtualPinPad() : this(PinPadTransportFactory.CreateVirtualTransport()) {}

        public VirtualPinPad(IPinPadTransport transport)
            : base(transport)
        {
            Model = "VIRTUAL";
            SerialNumber = serialNumber;
            if (transport is NullPinPadTransport)
            {
                ((NullPinPadTransport)transport).Id = SerialNumber;
            }
        }
    }
}
