/*
 * Resets an Ingenico pad by writing the fixed "15.6" packet over the transport without reading a
 * reply.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Ingenico.Messages;
using TriPos.PinPads.Transport;
using TriPos.Shared.Configuration;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Commands.Reset
{
    public class IngenicoPinPadReset : IPinPadReset
    {
        private readonly IPinPadReboot pinPadReboot;

        /// <summary>
        /// Protected and settable, so a subclass that overrides ResetAsync can use or replace the
        /// transport.
        /// </summary>
        protected IPinPadTransport Transport { get; set; }

        public IngenicoPinPadReset(IPinPadTransport transport, IPinPadReboot pinPadReboot)
        {
            Transport = transport;
            this.pinPadReboot = pinPadReboot;
        }

        public virtual async Task ResetAsync(Guid requestGuid, PinPadIdleScreenConfig idleScreenConfig = null, bool showIdle = true)
        {
            // With no transport, the reset does nothing and completes without error.
            if (Transport != null)
            {
                await Transport.WritePacketAsync("15.6",true).ConfigureAwait(false);
            }
        }

        private async Task SendToOfflineAsync()
        {
            await OfflineAsync().ConfigureAwait(false);

            string response = string.Empty;
            var startTime = System.Diagnostics.Stopwatch.StartNew();
            while (response != "00" && startTime.ElapsedMilliseconds < 10000)
            {
                response = await pinPadReboot.GetStatusAsync().ConfigureAwait(false);
            }
        }

        private async Task OfflineAsync()
        {
            await new OfflineMessage(Transport).Send(5000).ConfigureAwait(false);
        }
    }
}
