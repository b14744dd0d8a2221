/*
 * Reboots an Ingenico pin pad by writing 97. and, when asked, waits for it to answer again.
 * RebootAsync sleeps first, then WaitForRestartAsync reopens the connection and sends a status
 * request until one succeeds or 60 seconds pass. A failed wait becomes a PinPadException. With
 * unitTest set, every delay and the restart wait are skipped, so only the write happens.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Ingenico.Messages
{
    public class RebootMessage
    {
        private const string IngenicoRbaNotRespondAfterReboot = "IngenicoRba or IngenicoUPP did not respond after reboot.";
        private const int TaskDelay = 5000;
        public IPinPadTransport Transport { get; set; }
        public RebootMessage(IPinPadTransport transport)
        {
            this.Transport = transport;
        }

        public async Task RebootAsync(bool waitForRestart, bool unitTest, int delayInSeconds = 15)
        {
            await this.Transport.WritePacketAsync("97.").ConfigureAwait(false);
            if (waitForRestart)
            {
                if (!unitTest)
                {
                    // Task.Delay takes milliseconds, so the default 15 seconds gives 15000.
                    await Task.Delay(delayInSeconds * 1000).ConfigureAwait(false);
                    var successfulRestart = await WaitForRestartAsync().ConfigureAwait(false);
                    if (!successfulRestart)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, IngenicoRbaNotRespondAfterReboot);
                    }
                }

            }
            else
            {
                if (!unitTest)
                {
                    // Without a restart wait, a fixed 5000 ms pause still follows the reboot
                    // write.
                    await Task.Delay(TaskDelay).ConfigureAwait(false);
                }
            }
        }

        public async Task<bool> WaitForRestartAsync()
        {
            var start = DateTime.Now;
            // The 60-second limit is checked only between attempts, so a status read started near
            // the end can run past it. Any exception from reopening or from the status exchange is
            // swallowed, and the next attempt starts at once.
            while ((DateTime.Now - start).TotalSeconds < 60)
            {
                try
                {
                    this.Transport.ReopenConnection();
                    await new StatusMessage(this.Transport).GetAsync().ConfigureAwait(false);
                    return true;
                }
                catch { }
            }
            return false;
        }
    }


    
}
