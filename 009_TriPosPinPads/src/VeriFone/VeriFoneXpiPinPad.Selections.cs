/*
 * Handles the XPI pin pad's prompts and its two special-purpose device requests. The prompt
 * methods cover cashback, payment type, generic selection, tip, yes/no and total confirmation.
 * Each one replaces a null event-args object with a Skip action and prompts only when the action
 * is Continue. They then turn the chosen index or answer into a result using GetChoice, GetYesNo
 * or GetConfirmAmount. GetRequiredEmvTags sends a binary C36 request and unpacks the nested TLV
 * reply. The CheckCxxResponseAdditionalErrorInformation helpers turn the error block of a Cxx
 * response into a PinPadException. GetSerialNumber and GetAmountInputAsync send text S95 and S23
 * requests and parse their field-separated replies.
 */
namespace TriPos.PinPads.VeriFone
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using Extensions;
    using Shared.Models;
    using Newtonsoft.Json;
    using Exceptions;
    using log4net;
    using Polly;
    using Shared.Common;
    using Shared.Extensions;
    using Shared.Resources;
    using Shared.Utilities;
    using Transport;
    using BeginningEvents;
    /// <summary>
    /// VeriFoneXpiPinPad
    /// </summary>
    /// <seealso cref="TriPos.PinPads.PinPad" />
    /// <remarks>
    /// Reference PinPadApi.pdf 20080815091803167
    /// </remarks>
    public partial class VeriFoneXpiPinPad : PinPad
    {
        /// <summary>
        /// Gets the required emv tags.
        /// </summary>
        /// <returns></returns>
        protected async Task<TlvCollection> GetRequiredEmvTags(EmvTag[] requestedTags)
        {
            // This stays an empty collection when the reply carries no ReturnedTags entry, so
            // callers get no tags rather than null.
            TlvCollection returnValue = new TlvCollection();
            byte[] reqBytes;
            // Request layout is the ASCII command, a two-byte payload length, then an optional
            // ExtendedTags TLV that lists the wanted tags.
            using (MemoryStream reqStream = new MemoryStream())
            {
                byte[] headerBytes = Encoding.ASCII.GetBytes(C36Command);
                await reqStream.WriteAsync(headerBytes, 0, headerBytes.Length).ConfigureAwait(false);
                // Moving past the end of a MemoryStream does not grow it until the next write; the
                // gap is filled once the length is written at the end.
                reqStream.Position += 2;       // reserve two bytes for msg length
                // With null tags, the payload length written below is 0 and the request is just
                // the command plus two length bytes.
                if (requestedTags != null)
                {
                    using (MemoryStream requestedTagsStream = new MemoryStream())
                    {
                        foreach (EmvTag tag in requestedTags)
                        {
                            byte[] tagBytes = TlvUtility.GetTlvTagBytes(tag);
                            await requestedTagsStream.WriteAsync(tagBytes, 0, tagBytes.Length).ConfigureAwait(false);
                        }
                        // The concatenated tag identifiers become the value of a single
                        // ExtendedTags TLV, so the device receives one wrapper element rather than
                        // bare tags.
                        headerBytes = TlvUtility.GetTlvBytes(EmvTag.ExtendedTags, requestedTagsStream.ToArray());
                        await reqStream.WriteAsync(headerBytes, 0, headerBytes.Length).ConfigureAwait(false);
                    }
                }
                // The length counts only the bytes after the reserved pair; e.g. a 10-byte
                // ExtendedTags TLV leaves Position at command length + 2 + 10, giving 10.
                ushort reqMsgLen = (ushort)(reqStream.Position - (C36Command.Length + 2));
                byte[] reqMsgLenBytes = reqMsgLen.GetBytes(true);
                // Seek back to the reserved slot; this must happen after all tags are written
                // because the length is not known earlier.
                reqStream.Position = C36Command.Length;
                await reqStream.WriteAsync(reqMsgLenBytes, 0, reqMsgLenBytes.Length).ConfigureAwait(false);
                reqBytes = reqStream.ToArray();
            }
            // A null reply is reported as an error rather than treated as an empty tag list.
            byte[] resBytes = await WriteReadPacketAsync(reqBytes, NonUserInputTimeout).ConfigureAwait(false);
            if (resBytes == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response is null");
            }
            // This check guarantees the command prefix and the two bytes after it exist before the
            // prefix is compared and the response code is checked.
            if (resBytes.Length < C36Command.Length + 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response len=" + resBytes.Length);
            }
            string resType = resBytes.ToAsciiString();
            if (!resType.StartsWith(C36Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response type=" + resType.Substring(0, C36Command.Length));
            }
            // The response code is checked before the payload length is read, so a failing code is
            // reported before any length or TLV error.
            CheckCxxResponseCode(resBytes, false, false);
            // The payload length sits in the two bytes after the response code, at offset command
            // length + 2.
            if (resBytes.Length < C36Command.Length + 2 + 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response missing length len=" + resBytes.Length);
            }
            // The length is read high byte first; e.g. bytes 0x01 0x02 give 0x0102 = 258.
            int resMsgLen = (resBytes[C36Command.Length + 2] << 0x08) | resBytes[C36Command.Length + 2 + 1];
            // The combined value cannot be negative, so this rejects only a zero-length payload.
            if (resMsgLen <= 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response invalid payload length len=" + resMsgLen);
            }
            // Only the resMsgLen bytes after the length field are parsed as TLV; any trailing
            // bytes are ignored.
            TlvCollection resTags = TlvUtility.ParseTlvData(resBytes, C36Command.Length + 2 + 2, resMsgLen);
            // The wanted tags come back nested inside the value of ReturnedTags and need a second
            // TLV parse.
            if (resTags.ContainsKey(EmvTag.ReturnedTags))
            {
                byte[] returnedTagsBytes = resTags[EmvTag.ReturnedTags];
                returnValue = TlvUtility.ParseTlvData(returnedTagsBytes, 0, returnedTagsBytes.Length);
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the 3-character command and the 2-character response code at the start of the
        /// reply, then the additional error block. It returns quietly only when that block is
        /// empty.
        /// </summary>
        private void CheckCxxResponseAdditionalErrorInformation(byte[] cxxResponse)
        {
            string cxxResponseCommand = cxxResponse.ToAsciiString(0, 3);
            string cxxResponseCode = cxxResponse.ToAsciiString(3, 2);
            byte[] additionalErrorInformation = GetCxxResponseAdditionalErrorInformation(cxxResponse);
            // A zero-length block means the device reported no EMV error detail, so nothing is
            // thrown.
            if (additionalErrorInformation.Length == 0)
            {
                return;
            }
            string error = GetCxxResponseAdditionalErrorInformationError(additionalErrorInformation);
            string selectedAid = GetCxxResponseAdditionalErrorInformationSelectedAid(additionalErrorInformation);
            string errorTags = GetCxxResponseAdditionalErrorInformationTags(additionalErrorInformation);
            // Every path of this call throws, so any non-empty additional error block ends the
            // operation with a PinPadException.
            CheckCxxResponseAdditionalErrorInformationError(cxxResponseCommand, cxxResponseCode, error, selectedAid, errorTags);
        }

        /// <summary>
        /// Fields 2 and 3 of the error block are both read as TLV lists and joined into one
        /// comma-separated text for the exception message.
        /// </summary>
        private string GetCxxResponseAdditionalErrorInformationTags(byte[] additionalErrorInformation)
        {
            StringBuilder errorTags = new StringBuilder();
            byte[] tagsBytes = GetCxxResponseAdditionalErrorInformationField(additionalErrorInformation, 2);
            ParseCxxResponseAdditionalErrorInformationTags(tagsBytes, errorTags);
            tagsBytes = GetCxxResponseAdditionalErrorInformationField(additionalErrorInformation, 3);
            ParseCxxResponseAdditionalErrorInformationTags(tagsBytes, errorTags);
            return errorTags.ToString();
        }

        private void CheckCxxResponseAdditionalErrorInformationError(string responseCommand,
            string responseCode,
            string error,
            string selectedAid,
            string errorTags)
        {
            // The error field is ASCII hex; e.g. "6985" parses to 0x6985. Text that does not parse
            // becomes 0, which falls to the default branch.
            if (!ushort.TryParse(error, NumberStyles.AllowHexSpecifier, null, out ushort responseAdditionalErrorInformationError))
            {
                responseAdditionalErrorInformationError = 0;
            }
            // Codes map to error categories: chip error, card blocked, application blocked or use
            // magnetic stripe. 0x0001 is a generic error, and every other code becomes an invalid
            // card read.
            switch (responseAdditionalErrorInformationError)
            {
                // These codes all become a ChipError with the card-removed message prefixed.
                case 0x006B:
                case 0x006C:
                case 0x006D:
                case 0x0070:
                case 0x007D:
                case 0x0091:
                case 0x009C:
                case 0x009D:
                case 0x009E:
                case 0x6800:
                case 0x910E:
                case 0x9999:
                case 0xFFE3:
                    throw new PinPadException(PinPadErrorCode.ChipError, ErrorMessages.CardRemoved + string.Format(" : VeriFoneXPI {0} response is use chip error, response code {1}, EMV error 0x{2:X4}, selected AID {3}, {4}", responseCommand, responseCode, responseAdditionalErrorInformationError, selectedAid, errorTags));
                case 0x0068:
                    throw new PinPadException(PinPadErrorCode.CardBlocked, string.Format("VeriFoneXPI {0} response is card blocked, response code {1}, EMV error 0x{2:X4}, selected AID {3}, {4}", responseCommand, responseCode, responseAdditionalErrorInformationError, selectedAid, errorTags));
                case 0x0069:
                case 0x6283:
                    throw new PinPadException(PinPadErrorCode.ApplicationBlocked, string.Format("VeriFoneXPI {0} response is application blocked, response code {1}, EMV error 0x{2:X4}, selected AID {3}, {4}", responseCommand, responseCode, responseAdditionalErrorInformationError, selectedAid, errorTags));
                case 0x0095:
                case 0x6985:
                    throw new PinPadException(PinPadErrorCode.UseMagneticStripe, string.Format("VeriFoneXPI {0} response is use magnetic stripe, response code {1}, EMV error 0x{2:X4}, selected AID {3}, {4}", responseCommand, responseCode, responseAdditionalErrorInformationError, selectedAid, errorTags));
                // 0x0001 keeps the generic Error code but still carries the card-removed message.
                case 0x0001:
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.CardRemoved + string.Format(" : VeriFoneXPI {0}, response code {1}, EMV error 0x{2:X4}, selected AID {3}, {4}", responseCommand, responseCode, responseAdditionalErrorInformationError, selectedAid, errorTags));
                default:
                    break;
            }
            // Reached only through the default branch, so unknown or unparsable codes end here
            // with InvalidCardRead.
            throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidCardRead + string.Format(" : VeriFoneXPI {0} response is error, response code {1}, EMV error 0x{2:X4}, selected AID {3}, {4}", responseCommand, responseCode, responseAdditionalErrorInformationError, selectedAid, errorTags));
        }

        /// <summary>
        /// Layout is 3 command bytes, 2 response-code bytes, a two-byte block length at offset 5,
        /// then the block itself from offset 7.
        /// </summary>
        private byte[] GetCxxResponseAdditionalErrorInformation(byte[] cxxResponse)
        {
            // The true argument selects the byte order of the two length bytes; a zero length
            // means there is no error block.
            ushort responseAdditionalErrorInformationLength = cxxResponse.ToUInt16(3 + 2, true);
            if (responseAdditionalErrorInformationLength <= 0)
            {
                return new byte[0];
            }
            byte[] responseAdditionalErrorInformation = new byte[responseAdditionalErrorInformationLength];
            // Array.Copy throws an ArgumentException if the declared length runs past the end of
            // the response.
            Array.Copy(cxxResponse, 3 + 2 + 2, responseAdditionalErrorInformation, 0, responseAdditionalErrorInformation.Length);
            return responseAdditionalErrorInformation;
        }

        /// <summary>
        /// Field 0 of the block is the EMV error code as ASCII text, parsed later as hex.
        /// </summary>
        private string GetCxxResponseAdditionalErrorInformationError(byte[] additionalErrorInformation)
        {
            byte[] errorBytes = GetCxxResponseAdditionalErrorInformationField(additionalErrorInformation, 0);
            string error = errorBytes.ToAsciiString();
            return error;
        }

        /// <summary>
        /// Field 1 of the block is the selected AID, kept as ASCII text for the exception message.
        /// </summary>
        private string GetCxxResponseAdditionalErrorInformationSelectedAid(byte[] additionalErrorInformation)
        {
            byte[] selectedAidBytes = GetCxxResponseAdditionalErrorInformationField(additionalErrorInformation, 1);
            string selectedAid = selectedAidBytes.ToAsciiString();
            return selectedAid;
        }

        /// <summary>
        /// Appends one "TAG=HEXVALUE" entry per TLV element to the shared builder, so calls for
        /// several fields add to the same list.
        /// </summary>
        private void ParseCxxResponseAdditionalErrorInformationTags(byte[] tagsBytes, StringBuilder errorTags)
        {
            try
            {
                // Any parse or formatting exception is discarded, so the error exception is still
                // built and thrown with whatever tags were gathered.
                TlvCollection tags = TlvUtility.ParseTlvData(tagsBytes);
                foreach (var tag in tags)
                {
                    // The separator depends on the builder's current length, so entries from both
                    // fields are joined by ", " even across separate calls.
                    if (errorTags.Length != 0)
                    {
                        errorTags.Append(", ");
                    }
                    // X2 gives at least two hex digits, so tag 0x5A prints as "5A" and a two-byte
                    // tag prints as four digits.
                    errorTags.AppendFormat("{0:X2}={1}", (uint)tag.Key, tag.Value.ToHexString());
                }
            }
            catch { }
        }

        /// <inheritdoc />
        public override async Task<bool> GetWantCashbackAsync(GetWantCashbackBeginningEventArgs getWantCashbackBeginningEventArgs)
        {
            var returnValue = false;
            // A null argument is treated as Skip, so the method returns false without prompting.
            getWantCashbackBeginningEventArgs = getWantCashbackBeginningEventArgs ?? new GetWantCashbackBeginningEventArgs(BeginningEventAction.Skip);
            // Only Continue reaches the device; Skip and any other action return the default
            // false.
            if (getWantCashbackBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await this.GetYesNo(getWantCashbackBeginningEventArgs.Prompt,
                    getWantCashbackBeginningEventArgs.LanguageCode,
                    UserInputTimeout).ConfigureAwait(false);
            }
            return returnValue;
        }

        /// <inheritdoc />
        public override async Task<decimal> GetCashbackSelectionAsync(GetCashbackSelectionBeginningEventArgs getCashbackSelectionBeginningEventArgs)
        {
            decimal returnValue = 0M;
            // The device menu holds four choices, one of which is taken by the Other button when
            // it is shown.
            var maximumNumberOfSelections = 4;
            getCashbackSelectionBeginningEventArgs = getCashbackSelectionBeginningEventArgs ?? new GetCashbackSelectionBeginningEventArgs(BeginningEventAction.Skip);
            if (getCashbackSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // Amounts are validated only when prompting, so a Skip with null amounts still
                // returns 0.
                if (getCashbackSelectionBeginningEventArgs.Amounts == null || getCashbackSelectionBeginningEventArgs.Amounts.Length == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Amounts null or empty.");
                }
                int amountLength = getCashbackSelectionBeginningEventArgs.Amounts.Length;
                // E.g. five amounts with the Other button shows the first three plus Other.
                // Without the Other button every amount is listed.
                if (getCashbackSelectionBeginningEventArgs.DisplayOtherButton && amountLength >= maximumNumberOfSelections)
                {
                    amountLength = maximumNumberOfSelections - 1;
                }
                var numberFormat = CultureInfoUtility.Create(getCashbackSelectionBeginningEventArgs.CurrencyCode,
                    getCashbackSelectionBeginningEventArgs.LanguageCode).NumberFormat;
                // Labels show whole currency units, but the value returned for a chosen amount is
                // still the original entry from Amounts.
                numberFormat.CurrencyDecimalDigits = 0;    // We never want cents
                // One slot per listed amount plus one for the Other button, placed after the
                // amounts.
                var selections = new string[amountLength + (getCashbackSelectionBeginningEventArgs.DisplayOtherButton ? 1 : 0)];
                int i;
                for (i = 0; i < amountLength; i++)
                {
                    selections[i] = getCashbackSelectionBeginningEventArgs.Amounts[i].ToString("C", numberFormat);
                }
                // With no Other button, otherIndex stays -1, so only a matching result of -1 would
                // take the Other path.
                int otherIndex = -1;
                if (getCashbackSelectionBeginningEventArgs.DisplayOtherButton)
                {
                    otherIndex = i;
                    selections[otherIndex] = getCashbackSelectionBeginningEventArgs.OtherButtonText;
                }
                // 99 is passed as GetChoice's cancel result, so a cancel is told apart from a real
                // index and yields 0.
                const int Cancel = 99;
                var selectedIndex = await this.GetChoice(getCashbackSelectionBeginningEventArgs.Prompt,
                    selections,
                    getCashbackSelectionBeginningEventArgs.LanguageCode,
                    UserInputTimeout,
                    Cancel).ConfigureAwait(false);
                // Choosing Other hands off to free cashback entry instead of returning a listed
                // amount.
                if (selectedIndex == otherIndex)
                {
                    returnValue = await this.GetCashbackEntryAsync(getCashbackSelectionBeginningEventArgs).ConfigureAwait(false);
                }
                else if (selectedIndex == Cancel)
                {
                    returnValue = 0.00M;
                }
                else
                {
                    // The index maps directly into Amounts because the labels were built in the
                    // same order.
                    returnValue = getCashbackSelectionBeginningEventArgs.Amounts[selectedIndex];
                }
            }
            return returnValue;
        }

        /// <inheritdoc />
        public override async Task<PaymentType> GetPaymentTypeSelectionAsync(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs)
        {
            PaymentType returnValue = PaymentType.Unknown;
            // At most four payment types fit on the device menu; the rest are not offered.
            var maximumNumberOfSelections = 4;
            getPaymentTypeSelectionBeginningEventArgs = getPaymentTypeSelectionBeginningEventArgs ?? new GetPaymentTypeSelectionBeginningEventArgs(BeginningEventAction.Skip);
            if (getPaymentTypeSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (getPaymentTypeSelectionBeginningEventArgs.PaymentTypes == null || getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "PaymentTypes null or empty.");
                }
                // E.g. six payment types are shown as the first four in collection order.
                var len = Math.Min(getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count, maximumNumberOfSelections);
                var paymentTypeSelections = new string[len];
                for (int i = 0; i < paymentTypeSelections.Length; i++)
                {
                    // Labels come from the values at each position, converted to string.
                    paymentTypeSelections[i] = (string)getPaymentTypeSelectionBeginningEventArgs.PaymentTypes[i];
                }
                int selectedIndex = await this.GetChoice(getPaymentTypeSelectionBeginningEventArgs.Prompt,
                    paymentTypeSelections,
                    getPaymentTypeSelectionBeginningEventArgs.LanguageCode,
                    UserInputTimeout).ConfigureAwait(false);
                // A negative index leaves the result as PaymentType.Unknown.
                if (selectedIndex >= 0)
                {
                    // The keys are copied in collection order so the chosen label's position maps
                    // back to its PaymentType key.
                    PaymentType[] paymentTypes = new PaymentType[getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count];
                    getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Keys.CopyTo(paymentTypes, 0);
                    returnValue = paymentTypes[selectedIndex];
                }
            }
            return returnValue;
        }

        /// <inheritdoc />
        public override async Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs getSelectionBeginningEventArgs)
        {
            // -1 is returned when the prompt is skipped, matching the cancel value passed to
            // GetChoice below.
            int returnValue = -1;
            getSelectionBeginningEventArgs = getSelectionBeginningEventArgs ?? new GetSelectionBeginningEventArgs(BeginningEventAction.Skip);
            // Trimming to four runs before the action check and writes back into the event args,
            // so callers see the shortened list even on Skip.
            getSelectionBeginningEventArgs.Selections = this.TrimSelectionList(getSelectionBeginningEventArgs.Selections, 4);
            if (getSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (getSelectionBeginningEventArgs.Selections == null || getSelectionBeginningEventArgs.Selections.Length == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Selections null or empty.");
                }
                // -1 is the cancel result here, so the caller gets -1 for both a skip and a
                // cancel.
                returnValue = await this.GetChoice(getSelectionBeginningEventArgs.Prompt,
                            getSelectionBeginningEventArgs.Selections,
                            getSelectionBeginningEventArgs.LanguageCode,
                            UserInputTimeout,
                            -1,
                            getSelectionBeginningEventArgs.Prompts).ConfigureAwait(false);
            }
            return returnValue;
        }

        /// <inheritdoc />
        public override Task<int> GetSelectionTextAsync(GetSelectionTextRequestDto request)
        {
            // This pad always throws for this request; no command is sent.
            throw new NotImplementedException("VerifoneXPI does not support MultiOptionTextArea selection.");
        }


        /// <inheritdoc />
        public override string GetSerialNumber()
        {
            string returnValue = string.Empty;
            // The async exchange is waited on synchronously, so the calling thread blocks for up
            // to NonUserInputTimeout.
            byte[] resBytes = WriteReadPacketAsync(S95Command, NonUserInputTimeout).GetAwaiter().GetResult();
            if (resBytes != null && resBytes.Length >= 2)
            {
                string resString = resBytes.ToAsciiString();
                // Only a reply starting with "00" is parsed; any other reply yields an empty
                // string.
                if (resString.StartsWith("00"))
                {
                    string[] resFields = resString.Split(Shared.PinPadConstants.SeparatorField);
                    // At least four separated fields are required; the serial number is read from
                    // the third.
                    if (resFields.Length >= 4)
                    {
                        string lineA = resFields[0].Substring(2).Trim();
                        string lineB = resFields[2];
                        // The first 18 characters of the third field are skipped and the rest is
                        // trimmed to give the serial number.
                        returnValue = lineB.Substring(18).Trim();
                    }
                }
            }
            return returnValue;
        }

        /// <inheritdoc />
        public override async Task<decimal> GetTipSelectionAsync(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs)
        {
            decimal returnValue = 0.00M;

            // A null argument becomes Skip, so the method returns 0.00 without prompting.
            getTipSelectionBeginningEventArgs = getTipSelectionBeginningEventArgs ?? new GetTipSelectionBeginningEventArgs(BeginningEventAction.Skip);

            // Trimming to three runs before the action check, which leaves room for the None and
            // Other buttons on the menu.
            this.TrimTipSelections(getTipSelectionBeginningEventArgs, 3);

            if (getTipSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // Amounts are required even when percentages are shown, because the chosen index
                // is always looked up in Amounts.
                if (getTipSelectionBeginningEventArgs.Amounts == null || getTipSelectionBeginningEventArgs.Amounts.Length == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Amounts null or empty.");
                }
                var numberFormat = CultureInfoUtility.Create(getTipSelectionBeginningEventArgs.CurrencyCode, getTipSelectionBeginningEventArgs.LanguageCode).NumberFormat;
                // Two decimal places is the default; only the amount path below may lower it to
                // whole units.
                numberFormat.CurrencyDecimalDigits = 2;

                string[] selections;
                int i;

                // When percentages are given, the labels are percentages; otherwise they are
                // currency amounts.
                if (getTipSelectionBeginningEventArgs.Percentages != null && getTipSelectionBeginningEventArgs.Percentages.Length != 0)
                {
                    if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
                    {
                        // We need room for a Tip-NONE and Tip-OTHER in the menu
                        selections = new string[getTipSelectionBeginningEventArgs.Percentages.Length + 2];
                    }
                    else
                    {
                        // We only need room for the percentages
                        selections = new string[getTipSelectionBeginningEventArgs.Percentages.Length + 1];
                    }

                    for (i = 0; i < getTipSelectionBeginningEventArgs.Percentages.Length; i++)
                    {
                        var percentage = getTipSelectionBeginningEventArgs.Percentages[i];
                        // E.g. a percentage of 18 becomes the label "18%".
                        selections[i] = percentage.ToString() + "%";
                    }
                }
                else
                {
                    // If any amount exceeds 100.00, every amount label drops its cents, not just
                    // the large one.
                    foreach (var amount in getTipSelectionBeginningEventArgs.Amounts)
                    {
                        if (amount > 100.00m)
                        {
                            numberFormat.CurrencyDecimalDigits = 0;  // We will never use cents
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
                    {
                        // We need room for a Tip-NONE and Tip-OTHER in the menu
                        selections = new string[getTipSelectionBeginningEventArgs.Amounts.Length + 2];
                    }
                    else
                    {
                        // We only need room for the amounts
                        selections = new string[getTipSelectionBeginningEventArgs.Amounts.Length + 1];
                    }

                    for (i = 0; i < getTipSelectionBeginningEventArgs.Amounts.Length; i++)
                    {
                        var amount = getTipSelectionBeginningEventArgs.Amounts[i];
                        if (numberFormat.CurrencyDecimalDigits == 0)
                        {
                            // Math.Round uses banker's rounding by default, e.g. 100.50 shows as
                            // 100 and 101.50 as 102.
                            amount = Math.Round(amount); // Makes sure they are rounded if displayed not to have cents
                        }
                        selections[i] = amount.ToString("C", numberFormat);
                    }
                }

                // i holds the number of labels written, so the first button slot follows them,
                // capped at index 3.
                int noneIndex = i > 3 ? 3 : i;  // SplashResponseTextButtons 1..3 are editables on the XPI so our index is just a selection
                int otherIndex = -1;
                // E.g. three percentages with both texts produce labels at 0-2, Other at 3 and
                // None at 4, in a five-slot array.
                if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
                {
                    otherIndex = noneIndex;
                    noneIndex++;
                    selections[otherIndex] = getTipSelectionBeginningEventArgs.OtherButtonText;
                    selections[noneIndex] = getTipSelectionBeginningEventArgs.NoneButtonText;
                }
                else
                {
                    // With only one button text, one slot is used: the None text if present,
                    // otherwise the Other text.
                    selections[noneIndex] = !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) ?
                        getTipSelectionBeginningEventArgs.NoneButtonText : getTipSelectionBeginningEventArgs.OtherButtonText;
                    // When there is no None text, the single slot is treated as Other; when only
                    // None text is given, otherIndex stays -1.
                    if (string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText))
                    {
                        otherIndex = noneIndex;
                    }
                }

                // Only ViperXpi devices get the prompt's line breaks adjusted before display.
                if (this.xpiXpiVxType == XpiVxType.ViperXpi)
                {
                    getTipSelectionBeginningEventArgs.Prompt = BreakLineAdjustmentForTipMessage(getTipSelectionBeginningEventArgs.Prompt);
                }

                // noneIndex is passed as the cancel result, so a cancel on the device is handled
                // the same as choosing None.
                var selectedIndex = await this.GetChoice(getTipSelectionBeginningEventArgs.Prompt,
                    selections,
                    getTipSelectionBeginningEventArgs.LanguageCode,
                    UserInputTimeout, noneIndex).ConfigureAwait(false);

                // -99.00 tells the caller to ask for a tip amount; it is returned before any
                // rounding.
                if (selectedIndex == otherIndex)
                {
                    return -99.00M;  // Special value indicating we should prompt
                }

                // Selecting None, or cancelling, returns 0.00.
                if (selectedIndex != noneIndex)
                {
                    // Even for a percentage label, the result is Amounts at the same index, so
                    // Amounts[i] must match Percentages[i].
                    returnValue = getTipSelectionBeginningEventArgs.Amounts[selectedIndex];
                    // The returned value is rounded the same way as its label, so the caller gets
                    // exactly what was shown.
                    if (numberFormat.CurrencyDecimalDigits == 0)
                    {
                        returnValue = Math.Round(returnValue); // Makes sure they are rounded if displayed not to have cents
                    }
                }
            }

            return returnValue;
        }

        /// <inheritdoc />
        public override async Task<bool> GetTotalConfirmationAsync(GetTotalConfirmationBeginningEventArgs getTotalConfirmationBeginningEventArgs)
        {
            var returnValue = false;
            getTotalConfirmationBeginningEventArgs = getTotalConfirmationBeginningEventArgs ?? new GetTotalConfirmationBeginningEventArgs(BeginningEventAction.Skip);
            if (getTotalConfirmationBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // The total is passed to GetConfirmAmount for display; a skip or null argument
                // returns false.
                returnValue = await this.GetConfirmAmount(getTotalConfirmationBeginningEventArgs.Prompt,
                    getTotalConfirmationBeginningEventArgs.TotalAmount,
                    getTotalConfirmationBeginningEventArgs.LanguageCode,
                    UserInputTimeout).ConfigureAwait(false);
            }
            return returnValue;
        }

        /// <inheritdoc />
        public override async Task<int> GetDCCConfirmationAsync(GetDCCConfirmationBeginningEventArgs getDCCConfirmationBeginningEventArgs)
        {
            // This pad always reports 0 and ignores the argument; nothing is sent to the device.
            var returnValue = await Task.FromResult(0);
            return returnValue;
        }

        /// <inheritdoc />
        public override async Task<bool> GetYesNoAsync(GetYesNoBeginningEventArgs getYesNoBeginningEventArgs)
        {
            bool returnValue = false;
            // The same null-to-Skip rule applies: no prompt, and the result is false.
            getYesNoBeginningEventArgs = getYesNoBeginningEventArgs ?? new GetYesNoBeginningEventArgs(BeginningEventAction.Skip);
            if (getYesNoBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await this.GetYesNo(getYesNoBeginningEventArgs.Prompt,
                    getYesNoBeginningEventArgs.LanguageCode,
                    UserInputTimeout).ConfigureAwait(false);
            }
            return returnValue;
        }

        /// <summary>
        /// Sends an S23 amount entry request for cashback or tip and returns the keyed amount in
        /// currency units. It returns 0.00 when nothing positive is entered.
        /// </summary>
        private async Task<decimal> GetAmountInputAsync(GetAmountInputPrompt prompt, LanguageCode languageCode)
        {
            decimal returnValue = 0.00M;
            StringBuilder reqBuff = new StringBuilder(S23Command);
            // The first field after the command selects the language; Spanish sends "1" and every
            // other language sends "0".
            if (languageCode == LanguageCode.Spanish)
            {
                reqBuff.Append("1");
            }
            else
            {
                reqBuff.Append("0");
            }
            reqBuff.Append(PinPadTransport.StringFs);
            reqBuff.Append("0");
            reqBuff.Append(PinPadTransport.StringFs);
            // Only cashback ("04") and tip ("05") are accepted; any other prompt throws before
            // anything is sent.
            switch (prompt)
            {
                case GetAmountInputPrompt.GetCashbackEntry:
                    reqBuff.Append("04");
                    break;
                case GetAmountInputPrompt.GetTipEntry:
                    reqBuff.Append("05");
                    break;
                default:
                    throw new PinPadException(PinPadErrorCode.Error, "VeriFoneXPI get amount input invalid prompt p=" + prompt);
            }
            reqBuff.Append(PinPadTransport.StringFs);
            reqBuff.Append("1");
            reqBuff.Append(PinPadTransport.StringFs);
            reqBuff.Append("0000000000");
            reqBuff.Append(PinPadTransport.StringFs);
            reqBuff.Append("0**");
            reqBuff.Append(PinPadTransport.StringFs);
            reqBuff.Append("0");
            reqBuff.Append(PinPadTransport.StringFs);
            reqBuff.Append("0");
            reqBuff.Append(PinPadTransport.StringFs);
            reqBuff.Append("0**");
            // User input timeout is used because this request waits for the customer to key an
            // amount.
            byte[] resBytes = await WriteReadPacketAsync(reqBuff.ToString(), UserInputTimeout).ConfigureAwait(false);
            if (resBytes == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S23 response is null");
            }
            // The length check guarantees the command prefix and the two-character result code
            // exist before the substrings below are taken.
            if (resBytes.Length < S23Command.Length + 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S23 invalid response length l=" + resBytes.Length);
            }
            string resString = resBytes.ToAsciiString();
            if (!resString.StartsWith(S23Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S23 invalid response r=" + resString.Substring(0, 2));
            }
            // Result "02" is a timeout, "03" and "04" are cancellation, and anything else other
            // than "00" is an error.
            string resCode = resString.Substring(S23Command.Length, 2);
            if (resCode == "02")
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionTimeout + " :  VerifoneXPI S23");
            }
            if (resCode == "03" || resCode == "04")
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S23 cancelled response");
            }
            if (resCode != "00")
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S23 error response e=" + resCode);
            }
            // At least ten fields are needed because the tip path reads index 8.
            string[] resFields = resString.Split(Shared.PinPadConstants.SeparatorField);
            if (resFields.Length < 10)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S23 response invalid fields flds=" + resFields.Length);
            }
            switch (prompt)
            {
                case GetAmountInputPrompt.GetCashbackEntry:
                    // The cashback result sits in fields 5 and 6: an error condition of "2" means
                    // cancelled, and field 6 holds the amount.
                    string errorCondition = resFields[5];
                    if (errorCondition == "2")
                    {
                        throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S23 error response e=" + resString.Substring(0, 2));
                    }
                    if (!string.IsNullOrEmpty(resFields[6]))
                    {
                        // The amount is in hundredths; e.g. "1250" becomes 12.50. Zero or negative
                        // leaves 0.00, and non-digit text makes int.Parse throw a FormatException.
                        int i = int.Parse(resFields[6]);
                        if (i > 0)
                        {
                            returnValue = (decimal)i / 100;
                        }
                    }
                    break;
                case GetAmountInputPrompt.GetTipEntry:
                    // The tip result sits in fields 7 and 8 and follows the same rules as
                    // cashback.
                    errorCondition = resFields[7];
                    if (errorCondition == "2")
                    {
                        throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S23 error response e=" + resString.Substring(0, 2));
                    }
                    if (!string.IsNullOrEmpty(resFields[8]))
                    {
                        int j = int.Parse(resFields[8]);
                        if (j > 0)
                        {
                            returnValue = (decimal)j / 100;
                        }
                    }
                    break;
                default:
                    throw new PinPadException(PinPadErrorCode.Error, "VeriFoneXPI get amount input invalid prompt p=" + prompt);
            }
            return returnValue;
        }
    }
}
