/*
 * Connection handling and simple display and card calls for the VeriFone XPI pin pad. Initialize
 * sets the capability flags and hooks the transport's connect and disconnect events. On connect,
 * the handler sends S95 synchronously, requires a "00" status, and splits the reply into model,
 * firmware, serial, device, personality and id. It then picks the device type from the model,
 * reads the COUNTRY setting to limit USA-only capabilities, resets the pad and raises the
 * connected event. Display, reset and reboot calls are handed to the pinPadDisplay, pinPadReset
 * and pinPadReboot helpers.
 */
using log4net;
using Newtonsoft.Json;
using Polly;
using System;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Linq;
using System.Security.Policy;
using System.Management;
using ServiceStack;
using TriPos.PinPads.Transport;


namespace TriPos.PinPads.VeriFone
{
    using Common;
    using Commands.Reset;
    using Commands.Reboot;

    using Display;

    using Configuration;

    using Exceptions;
    using Shared.Logging;
    using Shared.Extensions;
    using Shared.Models;
    using Shared.Resources;
    using Shared.Exceptions;
    using BeginningEvents;
    using Shared.Security;
    using Shared.Common;
    using Shared;
    using Shared.Configuration;

    public partial class VeriFoneXpiPinPad : PinPad
    {
        public override Task WaitAsync(WaitBeginningEventArgs waitBeginningEventArgs)
        {
            // A null argument is replaced by a Continue-action instance so that Prompt can be
            // read. The -1 is passed to DisplayTextAsync as is.
            waitBeginningEventArgs = waitBeginningEventArgs ?? new WaitBeginningEventArgs(BeginningEventAction.Continue);
            return pinPadDisplay.DisplayTextAsync(waitBeginningEventArgs.Prompt, -1, RequestGuid);
        }

        public override Task DisplayAsync(DisplayRequestDto request)
        {
            return pinPadDisplay.DisplayMessageAsync(request.Text, RequestGuid);
        }

        public override Task ClearDisplayAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Completes at once without any pad I/O.
        /// </summary>
        public override Task DisableFormAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Any exception from the inserted-card query is logged and reported as false, so callers
        /// see a failed query the same way as "no card".
        /// </summary>
        public override async Task<bool> CheckIfACardIsInsertedAsync()
        {
            try
            {
                bool isCardInserted = await IsCardInsertedAsync().ConfigureAwait(false);
                if(isCardInserted)
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                Shared.Logging.Log.Error("VerifoneXPI Check for Inserted Card Request ", ex);
            }

            return false;
        }

        public override async Task<bool> WaitToRemoveCardAsync()
        {
            // Unlike the inserted-card check above, exceptions from RemoveCardAsync reach the
            // caller.
            bool cardRemoved = await RemoveCardAsync().ConfigureAwait(false);
            return cardRemoved;
        }

        protected enum XpiVxType
        {
            Vx805,
            Vx810,
            Vx820,

            E355,
            Vx690,
            ViperXpi
        }

        enum GetAmountInputPrompt
        {
            GetCashbackEntry,
            GetTipEntry,
        }

        /// <summary>
        /// The connection counts as good when writing the S13Choice2 packet does not throw. No
        /// reply is read, so a pad that accepts the bytes but never answers still passes.
        /// </summary>
        protected override async Task<bool> CheckConnectionAsync()
        {
            try
            {
                await WritePacketAsync(S13Choice2).ConfigureAwait(false);
            }
            catch
            {
                return false;
            }

            return true;
        }

        protected virtual async Task ResetAsync(bool allowFallbackSwipe)
        {
            // allowFallbackSwipe is not passed on. The reset always runs with null and true.
            await pinPadReset.ResetAsync(RequestGuid, null, true).ConfigureAwait(false);
        }

        /// <summary>
        /// These flags are defaults. TransportOnPinPadConnected later overwrites four of them
        /// according to the country mode.
        /// </summary>
        protected virtual void Initialize()
        {
            CanDoSwipedCardEntry = true;
            CanDoKeyedCardEntry = true;
            CanDoSecurityCodeEntry = true;
            CanDoPaymentTypeSelection = true;
            CanDoPinEntry = true;
            CanDoWantCashback = true;
            CanDoCashbackSelection = true;
            CanDoCashbackEntry = true;
            CanDoConvenienceFeeConfirmation = true;
            CanDoTipSelection = true;
            CanDoTipEntry = true;
            CanDoPostalCodeEntry = true;
            CanDoTotalConfirmation = true;
            CanDoSignatureEntry = false;
            CanDoSurchargeConfirmation = true;
            CanDoContactIccCardEntry = true;
            CanDoContactlessIccCardEntry = false;
            CanDoContactlessMsdCardEntry = true;
            CanDoSelection = true;
            CanDoYesNo = true;
            CanDoInputEntry = false;
            CanDoMultiAid = false;

            // Removing each handler before adding it keeps exactly one subscription even if
            // Initialize runs more than once. With a null Transport, no events are hooked.
            if (Transport != null)
            {
                Transport.PinPadConnected -= TransportOnPinPadConnected;
                Transport.PinPadConnected += TransportOnPinPadConnected;
                Transport.PinPadDisconnected -= TransportOnPinPadDisconnected;
                Transport.PinPadDisconnected += TransportOnPinPadDisconnected;
            }

        }

        protected virtual void TransportOnPinPadConnected(object sender, EventArgs eventArgs)
        {
            try
            {
                string id = string.Empty, firmwareVersion = string.Empty, serialNumber = string.Empty;
                string model = string.Empty, device = string.Empty, personality = string.Empty;

                // The handler returns void, so the S95 request is awaited by blocking. GetResult
                // rethrows a failure unwrapped rather than as an AggregateException.
                var request = WriteReadPacketAsync(S95Command, NonUserInputTimeout);
                var rsp = request.GetAwaiter().GetResult();

                // A reply shorter than two bytes cannot hold the two-character status code checked
                // below.
                if (rsp == null || rsp.Length < 2)
                {
                    Log.Error("VerifoneXPI S95 response rsp=" + (rsp == null ? "<null>" : rsp.Length.ToString()), RequestGuid);
                    throw new PinPadDriverException(
                        $"Error starting connection to pinpad [{Type}]");
                }

                var responseString = rsp.ToAsciiString();

                Log.Debug($"VerifoneXPI {responseString}", RequestGuid);

                if (!responseString.StartsWith("00"))
                {
                    Log.Error("VerifoneXPI S95 error response e=" + responseString.Substring(0, 2), RequestGuid);
                    throw new PinPadDriverException(
                        $"Error starting connection to pinpad [{Type}]");
                }

                // Expected layout: field 0 is the two-character status followed by the model,
                // field 1 the firmware, field 2 fixed-width, field 3 the id. Field 2
                // "123456789ABCDEFGHIXYZ" gives serial "123456789", device "ABCDEFGHI" and
                // personality "XYZ". If field 2 is shorter than 18 characters, Substring throws
                // ArgumentOutOfRangeException, which the catch below logs and swallows.
                var responseFields = responseString.Split(Shared.PinPadConstants.SeparatorField); // split at FS
                if (responseFields.Length < 4)
                {
                    Log.Error("VerifoneXPI S95 error response fields f=" + responseFields.Length, RequestGuid);
                    throw new PinPadDriverException(
                        $"Error starting connection to pinpad [{Type}]");
                }
                model = responseFields[0].Substring(2).Trim();
                firmwareVersion = responseFields[1].Trim();
                var deviceInfoField = responseFields[2];
                serialNumber = deviceInfoField.Substring(0, 9).Trim();
                device = deviceInfoField.Substring(9, 9).Trim();
                personality = deviceInfoField.Substring(18).Trim();
                id = responseFields[3].Trim();

                // Models are matched by substring in the order 805, 810, 820. Any other model
                // leaves xpiXpiVxType unchanged, and only the Vx805 turns on multi-line display.
                if (model.Contains("805"))
                {
                    xpiXpiVxType = XpiVxType.Vx805;
                    CanDoMultiLineDisplay = true;
                }
                else if (model.Contains("810"))
                {
                    xpiXpiVxType = XpiVxType.Vx810;
                }
                else if (model.Contains( "820" ))
                {
                    xpiXpiVxType = XpiVxType.Vx820;
                }

                //Get country mode value
                SetXpiCountryMode().GetAwaiter()
                                   .GetResult();

                //Security Code entry and PIN entry can only be done if country is 'USA'.
                CanDoSecurityCodeEntry = XpiCountryMode == CountryCode.Usa;
                CanDoPinEntry = XpiCountryMode == CountryCode.Usa;
                CanDoPostalCodeEntry = XpiCountryMode == CountryCode.Usa;
                CanDoContactlessMsdCardEntry = XpiCountryMode == CountryCode.Usa;

                // The reset runs after the country-based flags are set and before the connected
                // event, so subscribers get a pad that has already been reset.
                ResetAsync().GetAwaiter()
                            .GetResult();

                var connectedEventArgs = new PinPadConnectedEventArgs(
                    model,
                    personality,
                    firmwareVersion,
                    id,
                    serialNumber,
                    device);

                OnPinPadConnected(connectedEventArgs);
            }
            catch (Exception ex)
            {
                Log.Error("VerifoneXPI connection event", ex, RequestGuid);
                // Only PinPadDriverException is rethrown. Any other failure, including parse or
                // reset errors, is logged only, and the connected event is then not raised.
                if (ex is PinPadDriverException)
                {
                    //Rethrow pinpad driver exceptions. The Register will not load if some exceptions are not throw up from here
                    throw;
                }
            }
        }

        /// <summary>
        /// The mode is set to Usa before the query, so a failed lookup leaves Usa in place. Only
        /// "CANADA", in any letter case, switches to Can; any other value stays Usa. A null result
        /// makes ToUpper throw, which the catch logs.
        /// </summary>
        protected async Task SetXpiCountryMode()
        {
            XpiCountryMode = CountryCode.Usa;

            try
            {
                string countryMode = await GetConfigurationAsync("COUNTRY").ConfigureAwait(false);

                switch (countryMode.ToUpper())
                {
                    case "CANADA":
                        XpiCountryMode = CountryCode.Can;
                        break;
                }
                Log.Info($"VeriFoneXPI country mode set to {XpiCountryMode.ToString()}", RequestGuid);
            }
            catch (Exception ex)
            {
                Log.Error($"VeriFoneXPI error getting country mode", ex, RequestGuid);
            }
        }

        /// <summary>
        /// Forwards the transport's disconnect with a fresh, empty argument object.
        /// </summary>
        private void TransportOnPinPadDisconnected(object sender, EventArgs eventArgs)
        {
            var pinPadDisconnectedEventArgs = new PinPadDisconnectedEventArgs();
            OnPinPadDisconnected(pinPadDisconnectedEventArgs);
        }

        /// <summary>
        /// True when the index is past the end of prompts or the prompt at that index is empty. For
        /// example, two prompts and index 3 gives true.
        /// </summary>
        private bool ShouldDisplayWhitespaceForPrompt(string[] prompts, int index)
        {
            return index >= prompts.Length || prompts[index].IsEmpty();
        }

        /// <summary>
        /// Gets the additional error information field per field separator <see cref="TokenConstants.FieldSeparator"/>.  Fields start at index of 0.
        /// The last field will contain all remaining bytes.
        /// If the <paramref name="field"/> is not found, and empty array is returned.
        /// </summary>
        /// <param name="additionalErrorInformation"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private byte[] GetCxxResponseAdditionalErrorInformationField(byte[] additionalErrorInformation, int field)
        {
            //FS = 1c, seperator for the error information

            var fieldStartIndex = 0;
            var fieldEndIndex = 0;
            var fieldNumber = 0;
            // Each 0x1c before the requested field advances fieldNumber and moves the start past
            // that separator. The loop stops at the separator that ends the requested field, or at
            // the array end, so the last field runs to the end.
            for (fieldEndIndex = 0;fieldEndIndex < additionalErrorInformation.Length;fieldEndIndex++)
            {
                if (additionalErrorInformation[fieldEndIndex] == 0x1c)
                {
                    if (fieldNumber == field)
                    {
                        break;
                    }
                    fieldNumber++;
                    fieldStartIndex = fieldEndIndex + 1;

                }
            }

            // With bytes "AB<FS>CD<FS>EF": field 1 breaks at index 5 with start 3, giving "CD".
            // Field 2 ends at length 8 with start 6, giving "EF". Field 3 leaves fieldNumber at 2,
            // giving an empty array.
            if (fieldNumber != field)
                return new byte[0];

            // Two adjacent separators give a zero-length field, and so a zero-length array.
            var result = new byte[fieldEndIndex - fieldStartIndex];

            Array.Copy(additionalErrorInformation, fieldStartIndex, result, 0, result.Length);

            return result;
        }

        public override async Task RebootAsync( bool waitForRestart = true )
        {
            // The waitForRestart value is passed through, together with a fixed false and the
            // current RequestGuid.
            await pinPadReboot.RebootAsync(waitForRestart, false, RequestGuid).ConfigureAwait(false);
        }

        public override Task RestoreAndClearStateEmvFlow(
        bool isApproved,
        TransactionType transactionType,
        TransactionDataEntryModeDto transactionDataEntryMode = TransactionDataEntryModeDto.Unknown)
        {
            // Completes at once, and none of the parameters are used.
            return Task.FromResult(0);
        }
    }
}
