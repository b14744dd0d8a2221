using System;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Commands.Reboot
{
    /// <summary>
    /// Drives an Ingenico terminal through reboot and restart detection using the plain-text "97."
    /// and "11." commands over the supplied transport.
    /// </summary>
    public class IngenicoPinPadReboot : IPinPadReboot
    {
        private IPinPadTransport Transport { get; set; }

        /// <summary>
        /// Read timeout in milliseconds for status replies that need no cardholder action: 10000 ms
        /// is 10 seconds.
        /// </summary>
        private const int NonUserInputTimeout = 10000;

        public IngenicoPinPadReboot(IPinPadTransport transport)
        {
            Transport = transport;
        }

        /// <summary>
        /// Reboot / Termial Reset (97)
        /// Note: When the terminal has cleared the receive buffer and is ready to reboot, it will respond with 97. and then reboot.
        /// If ClearBuffer time is between 8-16 seconds the terminal will NOT send the terminal reset response prior to restart and just restarts normally.
        /// Increase the ClearBuffer from 2 to 22 seconds to achieve a Terminal Reset and send the 97. response.
        /// </summary>
        /// <param name="waitForRestart"></param>
        /// <param name="unitTest"></param>
        /// <param name="requestGuid"></param>
        /// <returns></returns>
        public async Task RebootAsync(bool waitForRestart, bool unitTest, Guid requestGuid = default)
        {

            // The reset command is written without reading a reply, because the terminal may
            // restart without sending "97." back.
            await Transport.WritePacketAsync("97.");
            if (waitForRestart)
            {
                if (!unitTest)
                {
                    // The 15 second pause gives the terminal time to go down before polling, so a
                    // status reply from the old session is not taken as a restart.
                    await Task.Delay(15000);
                    var isSuccessfullyRestart = await WaitForRestartAsync(false, default(Guid));
                    if (!isSuccessfullyRestart)
                    {
                        // Raised only after the retry policy has used up its attempts without one
                        // status exchange succeeding.
                        throw new PinPadException(PinPadErrorCode.Error, "IngenicoRba or IngenicoUPP did not respond after reboot.");
                    }
                }
            }
            else
            {
                if (!unitTest)
                {
                    // Even when the caller does not wait for the restart, 5 seconds pass so the
                    // next command is not sent while the terminal is going down.
                    await Task.Delay(5000);
                }
            }
        }

        /// <summary>
        /// Returns the retry policy's result instead of throwing, so callers decide whether a
        /// missed restart is an error. The flag and guid are not used here.
        /// </summary>
        public async Task<bool> WaitForRestartAsync(bool isUnitTest = false, Guid requestGuid = default)
        {
            var retryPolicy = new Common.IngenicoRestartRetryPolicy();
            var result = await retryPolicy.ExecuteAsync(async () =>
            {
                // The connection is reopened on every attempt because the reboot drops the link
                // and the old handle stays dead.
                Transport.ReopenConnection();
                await GetStatusAsync().ConfigureAwait(false);
                return;
            }).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Status 11
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetStatusAsync()
        {
            // IngenicoRBA or IngenicoUPP could return with '11.' or '00.' Valid part number is immediately after 11|00, followed by CR
            // 11.RBA50.00.04\r or 00.RBA50.00.04\r .. Where RBA50.00.04 is IngenicoRBA or IngenicoUPP part number
            // However V unit could return other than the part number..example: <p><stx>0000000de<etx><lrc>
            //  11.<p><stx>0000000de<etx><lrc>  or 00.<p><stx>0000000de<etx><lrc> .. This is NOT VALID. skip these
            var tryCount = 3;
            await Transport.WritePacketAsync("11.");
            // Up to three reads follow the single "11." write, so stray packets can be skipped
            // without sending the status command again.
            while (tryCount-- > 0)
            {
                var response = await Transport.ReadPacketAsync(NonUserInputTimeout, true);
                if (response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 11. response is null");
                }
                // A reply shorter than five bytes cannot hold "11." or "00." plus the two
                // characters taken below, so it is rejected before parsing.
                if (response.Length < "11.".Length + 2)
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        $"{ErrorMessages.InvalidResponse} : IngenicoRBA or IngenicoUPP 11. response len={response.Length}");
                }
                var strResponse = response.ToAsciiString();
                if (!strResponse.StartsWith("11.") && !strResponse.StartsWith("00."))
                {
                    Log.Warn($"IngenicoRBA or IngenicoUPP StatusCommand=11. with the response={strResponse}");
                    // A packet with another prefix is skipped and uses up one of the three reads.
                    continue;
                }
                // Returns only the two characters after the prefix: for "11.RBA50.00.04\r" this is
                // "RB", not the whole part number.
                var partno = strResponse.Substring("11.".Length, 2);
                return partno;
            }
            // Reached only when all three reads had an unexpected prefix. Null or short replies
            // throw earlier, inside the loop.
            throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : IngenicoRBA or IngenicoUPP 11. valid response not received");
        }
    }
}
