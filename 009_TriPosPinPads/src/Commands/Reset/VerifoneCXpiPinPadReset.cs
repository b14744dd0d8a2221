/*
 * Resets a Verifone XPI pad by sending a cancel request in place of the base class's S00 packet,
 * with short pauses before and after it.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Requests.XPI;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Commands.Reset
{
    public class VerifoneCXpiPinPadReset : VerifoneXpiPinPadReset
    {
        public VerifoneCXpiPinPadReset(IPinPadTransport transport, TriPos.PinPads.Display.IPinPadDisplay pinPadDisplay, IPinPadReboot pinPadReboot) : base(transport)
        {
        }
        
        /// <summary>
        /// Waits 200 ms, sends a CancelRequest built from showIdle and the inherited
        /// allowFallbackSwipe flag (true from the base constructor), then waits 400 ms before
        /// completing.
        /// </summary>
        public override async Task ResetAsync(Guid requestGuid, PinPadIdleScreenConfig idleScreenConfig = null, bool showIdle = true)
        {
            await Task.Delay(200);

            CancelRequest cancel = new CancelRequest(showIdle, allowFallbackSwipe);
            await transport.WritePacketAsync(cancel.CreateRequestString());

            await Task.Delay(400);
        }
    }
}
