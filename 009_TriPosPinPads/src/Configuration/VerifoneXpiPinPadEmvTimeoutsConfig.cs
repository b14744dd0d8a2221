/*
 * Brings a pin pad's EMV-related configuration variables to target values, writing each one only
 * when the value read back differs. ConfigureUserInteractionTimeoutsAsync awaits four setters in a
 * fixed order. Each setter reads the current value through GetConfigurationAsync, compares it, and
 * writes through SetConfigurationAsync. All reads and writes go through the one request handler
 * given to the constructor. A failed write throws PinPadException, which ends the sequence and
 * skips the remaining steps.
 */
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.VeriFone.Requests.Xpi;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace TriPos.PinPads.Configuration
{
    public class VerifoneXpiPinPadEmvTimeoutsConfig
    {
        /// <summary>
        /// Milliseconds. With this default, the EMV user action timeout is written as 60 and the
        /// pin timeout as 64, once the buffer is added and both are divided by 1000.
        /// </summary>
        private const int DefaultTriPosUserInputTimeout             = 60000;
        private const string U01TimeoutConfiguration                = "u01_to";
        private const string EmvUserActionTimeoutConfiguration      = "emv_useraction_to";
        private const string MultiAidTimeoutReturnCodeConfiguration = "c30_useraction_timeout";
        /// <summary>
        /// Already in seconds and passed through unchanged, while the EMV and pin setters take
        /// milliseconds and divide by 1000.
        /// </summary>
        private const int U01Timeout_Seconds = 80;
        private const string PinToTimeoutConfiguration = "pinto";
        /// <summary>
        /// Milliseconds added to the user timeout for the pin step only. When both come from the
        /// same input, the pin timeout ends up 4 seconds longer than the EMV user action timeout,
        /// e.g. 30000 gives 30 and 34.
        /// </summary>
        private const int PinToTimeoutConfigurationBuffer = 4000;
        /// <summary>
        /// Set once in the constructor and shared by every read and write, so all four
        /// configuration steps run against the same handler.
        /// </summary>
        private IRequestHandler requestHandler;

        public VerifoneXpiPinPadEmvTimeoutsConfig(IRequestHandler requestHandler)
        {
            this.requestHandler = requestHandler;
        }

        /// <summary>
        /// Steps run strictly one after another, and each awaits a read and possibly a write. If an
        /// earlier step throws, later variables stay as they were on the device.
        /// </summary>
        public async Task ConfigureUserInteractionTimeoutsAsync(Guid requestGuid, int triPosUserTimeout = DefaultTriPosUserInputTimeout)
        {
            await SetMultiAidTimeoutReturnCodeConfigurationAsync(requestGuid);
            await SetAidListReturnCommandTimeoutAsync(U01Timeout_Seconds, requestGuid);
            await SetEmvUserActionTimeoutAsync(triPosUserTimeout, requestGuid);
            await SetPinReturnCommandTimeoutAsync(triPosUserTimeout + PinToTimeoutConfigurationBuffer, requestGuid).ConfigureAwait(false);
        }

        public async Task SetMultiAidTimeoutReturnCodeConfigurationAsync(Guid requestGuid)
        {
            Log.Debug($"Setting the {MultiAidTimeoutReturnCodeConfiguration} for Multi Aid timout response code.", requestGuid);
            var currentVar = await GetConfigurationAsync(MultiAidTimeoutReturnCodeConfiguration);
            // Compared as text, so a null response or any other string, such as "01", causes "1"
            // to be written.
            if ("1" != currentVar)
            {
                Log.Debug($"VerifoneXPI setting {MultiAidTimeoutReturnCodeConfiguration}", requestGuid);
                await SetConfigurationAsync(MultiAidTimeoutReturnCodeConfiguration, "1");
            }
            else
            {
                Log.Debug($"No changes to {MultiAidTimeoutReturnCodeConfiguration}.", requestGuid);
            }
        }

        public async Task SetAidListReturnCommandTimeoutAsync(int timeoutSecond, Guid requestGuid)
        {
            Log.Debug("Setting the U01 timeout.", requestGuid);

            var currentTimeoutSecond = await this.GetCurrentTimeoutAsync(U01TimeoutConfiguration);
            // Compares seconds to seconds directly, since the U01 value is stored and passed in
            // seconds.
            if (timeoutSecond != currentTimeoutSecond)
            {
                Log.Debug($"VerifoneXPI setting {U01TimeoutConfiguration}", requestGuid);
                await this.SetConfigurationAsync(U01TimeoutConfiguration, timeoutSecond.ToString());
            }
            else
            {
                Log.Debug("No changes to U01 timeout.", requestGuid);
            }
        }

        public async Task SetPinReturnCommandTimeoutAsync(int timeoutMilliSecond, Guid requestGuid)
        {
            // Integer division truncates: 64000 becomes 64, 1999 becomes 1, and anything under
            // 1000 becomes 0.
            var timeoutSecond = timeoutMilliSecond / 1000;
            Log.Debug($"Setting the {PinToTimeoutConfiguration} timeout.", requestGuid);

            var currentTimeoutSecond = await this.GetCurrentTimeoutAsync(PinToTimeoutConfiguration).ConfigureAwait(false);
            if (timeoutSecond != currentTimeoutSecond)
            {
                Log.Debug($"VerifoneXPI setting {PinToTimeoutConfiguration}", requestGuid);
                await this.SetConfigurationAsync(PinToTimeoutConfiguration, timeoutSecond.ToString());
            }
            else
            {
                Log.Debug($"No changes to {PinToTimeoutConfiguration} timeout.", requestGuid);
            }
        }

        public async Task SetEmvUserActionTimeoutAsync(int timeoutMilliSecond, Guid requestGuid)
        {
            // Same truncation as the pin step: 60000 becomes 60 and 60999 also becomes 60.
            var timeoutSecond = timeoutMilliSecond / 1000;
            Log.Debug($"Setting the {EmvUserActionTimeoutConfiguration} timeout.", requestGuid);

            var currentTimeoutSecond = await this.GetCurrentTimeoutAsync(EmvUserActionTimeoutConfiguration);
            if (timeoutSecond != currentTimeoutSecond)
            {
                Log.Debug($"VerifoneXPI setting {EmvUserActionTimeoutConfiguration}", requestGuid);
                await this.SetConfigurationAsync(EmvUserActionTimeoutConfiguration, timeoutSecond.ToString());
            }
            else
            {
                Log.Debug($"No changes to {EmvUserActionTimeoutConfiguration} timeout.", requestGuid);
            }
        }

        /// <summary>
        /// Parses the stored value so the setters can compare numbers rather than text, which keeps
        /// "060" from being rewritten when the target is 60.
        /// </summary>
        protected async Task<int> GetCurrentTimeoutAsync(string timeoutConfiguration)
        {
            var response = await this.GetConfigurationAsync(timeoutConfiguration);
            int timeoutSecond;

            try
            {
                // A value that is not a whole number is read as 0, which never equals a positive
                // target, so such a setting is always rewritten. A null response is read as 0 in
                // the same way.
                timeoutSecond = int.Parse(response);
            }
            catch (FormatException)
            {
                timeoutSecond = 0;
            }
            catch (ArgumentNullException)
            {
                timeoutSecond = 0;
            }

            return timeoutSecond;
        }

        protected async Task SetConfigurationAsync(string variable, string value)
        {
            // A single-entry ordered map from variable name to its new text value, which is the
            // form the set request carries.
            var variables = new OrderedDictionary(1) { [variable] = value };
            var request = new SetConfigurationVariableRequest()
            {
                Variables = variables
            };

            var response = await requestHandler.SendRequestAsync<SetConfigurationVariableResponse>(request);

            if (!response.Successful)
            {
                // The device's error message becomes the exception message, so the caller sees why
                // the write was refused.
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
        }

        protected async Task<string> GetConfigurationAsync(string variable)
        {
            var request = new GetConfigurationVariableRequest()
            {
                VariableNames = new List<string>
                {
                    variable
                },
            };

            var response = await requestHandler.SendRequestAsync<GetConfigurationVariableResponse>(request);

            // Only one name was requested, so the first entry is taken. A non-string entry becomes
            // null through the as cast, and both parsing and the "1" comparison handle null as a
            // mismatch.
            return response.Variables[0] as string;
        }
    }
}
