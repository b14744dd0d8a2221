using System;
using System.Threading.Tasks;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Commands.Reboot
{
    /// <summary>
    /// Reboots Verifone XPI terminals with "M421" and detects the restart by whether a "72" write
    /// succeeds.
    /// </summary>
    public class VerifoneXpiPinPadReboot : IPinPadReboot
    {
        private readonly IPinPadTransport transport;
        private readonly IPinPadDisplay pinPadDisplay;

        private const string X72Command = "72";
        /// <summary>
        /// Total polling budget of 180000 ms, which is 3 minutes. At 5000 ms per failed attempt
        /// this allows 36 attempts.
        /// </summary>
        private const int XpiRestartWaitTime = 180000;
        private const int XpiRestartWaitIncrement = 5000;


        public VerifoneXpiPinPadReboot(IPinPadTransport transport, IPinPadDisplay pinPadDisplay)
        {
            this.transport = transport;
            this.pinPadDisplay = pinPadDisplay;
        }

        /// <summary>
        /// Reboot  (M421)
        /// Note: This command power cycles the device. Link echoes back the M421 followed by an ACK.
        /// </summary>
        /// <param name="waitForRestart"></param>
        /// <param name="unitTest"></param>
        /// <param name="requestGuid"></param>
        /// <returns></returns>
        public async Task RebootAsync(bool waitForRestart, bool unitTest, Guid requestGuid = default)
        {
            await transport.WritePacketAsync("M421");

            //Need to wait a little to allow the terminal to shutdown.
            //wait for restart takes care of not continuing to run while the terminal is shutting down
            if (waitForRestart)
            {
                // The one second delay lets the terminal begin shutting down, so the first "72"
                // does not reach it before the restart.
                await Task.Delay(1000);
                // The result is discarded, so a reboot that never comes back does not raise an
                // error here.
                await WaitForRestartAsync(false, requestGuid);
            }
        }

        /// <summary>
        /// Status 72
        /// </summary>
        /// <returns></returns>
        public async Task<bool> WaitForRestartAsync(bool unitTest = false, Guid requestGuid = default)
        {
            var timeToWait = XpiRestartWaitTime;
            while (timeToWait > 0)
            {
                try
                {
                    // Success means only that the write did not throw. No reply is read.
                    await transport.WritePacketAsync(X72Command);
                    if (!unitTest)
                    {
                        // After the first successful write, 30 seconds pass so the terminal can
                        // finish starting before it is used.
                        await Task.Delay(30000);
                    }
                    return true;
                }
                catch (PinPadException)
                {
                    //Device hasn't had reponded
                }
                // The wait time is deducted only after a failed write. Time spent inside the write
                // itself is not counted against the budget.
                await Task.Delay(XpiRestartWaitIncrement);
                timeToWait -= XpiRestartWaitIncrement;
            }
            return false;
        }

        public Task<string> GetStatusAsync()
        {
            // This device has no status query, so callers must not rely on GetStatusAsync for XPI
            // terminals.
            throw new NotSupportedException();
        }
    }
}
