/*
 * Reboots using the XPI behaviour inherited unchanged from VerifoneXpiPinPadReboot, only
 * forwarding its dependencies.
 */
using TriPos.PinPads.Display;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Commands.Reboot
{
    public class VerifoneCXpiPinPadReboot : VerifoneXpiPinPadReboot
    {
        public VerifoneCXpiPinPadReboot(IPinPadTransport transport, IPinPadDisplay pinPadDisplay) : base(transport, pinPadDisplay)
        {
        }
    }
}
