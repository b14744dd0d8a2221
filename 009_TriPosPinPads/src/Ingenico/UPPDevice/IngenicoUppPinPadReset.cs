/*
 * Resets an Ingenico UPP pin pad with a single soft reset. ResetAsync writes the 15.9 packet
 * through the transport kept at construction and returns without reading a reply.
 */
using System.Threading.Tasks;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Transport;
using TriPos.Shared.Configuration;

namespace TriPos.PinPads.Ingenico.UPPDevice
{
    public class IngenicoUppPinPadReset : IngenicoPinPadReset
    {
        protected readonly IPinPadReboot pinPadReboot;
        private IPinPadTransport transport;

        public IngenicoUppPinPadReset(IPinPadTransport transport, IPinPadReboot pinPadReboot) : base(transport, pinPadReboot)
        {
            this.transport = transport;
        }

        /// <summary>
        /// requestGuid, idleScreenConfig and showIdle are accepted for the override but not used,
        /// so no idle screen is shown here.
        /// </summary>
        public override async Task ResetAsync(System.Guid requestGuid, PinPadIdleScreenConfig idleScreenConfig = null, bool showIdle = true)
        {
            await SoftResetAsync();
        }

        private async Task SoftResetAsync()
        {
            await transport.WritePacketAsync($"15.9").ConfigureAwait(false);
        }
    }
}
