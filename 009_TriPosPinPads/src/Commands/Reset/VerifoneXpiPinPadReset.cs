/*
 * Resets a Verifone XPI pad with one short packet followed by a fixed pause; subclasses inherit
 * its transport and fallback flag.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Display;
using TriPos.PinPads.Transport;
using TriPos.Shared.Configuration;
using TriPos.PinPads.VeriFone.Requests.XPI;

namespace TriPos.PinPads.Commands.Reset
{
    public class VerifoneXpiPinPadReset : IPinPadReset
    {
        protected readonly IPinPadTransport transport;
        protected bool allowFallbackSwipe;

        public VerifoneXpiPinPadReset(IPinPadTransport transport)
        {
            this.transport = transport;
            this.allowFallbackSwipe = true;
        }

        public virtual async Task ResetAsync(Guid requestGuid, PinPadIdleScreenConfig idleScreenConfig = null, bool showIdle = true)
        {
            // With allowFallbackSwipe true, as the constructor sets it, the packet is "S0001";
            // false gives "S0000". A 250 ms pause follows the write.
            await transport.WritePacketAsync("S00" + (this.allowFallbackSwipe ? "01" : "00"));
            await Task.Delay(250);
        }
    }
}
