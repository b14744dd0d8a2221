/*
 * Sends the contactless EMV records to the pin pad. D17 writes one EEST record for each AID of
 * every RID that has a contactless configuration, sending D21 and D23 along the way for selected
 * kernels, and D19 writes one EMVT record for each such RID. Each request is built in a
 * MemoryStream: the ASCII command, a two-byte length slot filled in last, then fixed-width fields.
 * It is sent through Transport, and the reply is checked for the echoed command and a "00" status.
 * Both loops skip the same RIDs, so the EMVT counter used by D17 and the D19 record counter
 * advance in step. Any bad reply throws a PinPadException, and later records are then never sent.
 */
namespace TriPos.PinPads.Configuration
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Exceptions;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.PinPads.Common;
    using System.Linq;

    public partial class VerifoneXpiPinPadEmvConfig
    {

        /// <summary>
        /// Command D19 Update EMV Transaction Message Type
        /// </summary>
        /// <param name="emvConfiguration">The emv configuration.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="currencyCode">The currency code.</param>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException">
        /// VerifoneXPI D19 response type= + The response type substring
        /// or
        /// VerifoneXPI D19 response is null
        /// or
        /// VerifoneXPI D19 response len= + Response length
        /// or
        /// VerifoneXPI D19 error response e= + The error response substring
        /// </exception>
        private async Task UpdateEmvtTableAsync(EmvConfiguration emvConfiguration, CountryCode countryCode, CurrencyCodeDto currencyCode, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating EMVT table", requestGuid);
            // Counts only the RIDs that are actually sent, so records are numbered 000, 001, 002
            // without gaps even when RIDs are skipped. The post-increment in the record field
            // writes the value before adding one.
            var recordNumber = 0;
            // Command D19
            for (var ridIndex = 0; ridIndex < emvConfiguration.RidConfigurations.Length; ridIndex++)
            {
                // A RID without a contactless configuration gets no EMVT record and does not use
                // up a record number, but the loop still pauses before moving on.
                if (emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration == null)
                {
                    // Skip RID configurations without a contactless configuration.
                    await Task.Delay(this.MsDelayBetweenInitializationCommands);
                    continue;
                }

                // Command D19
                byte[] request;
                // The fields carry no separators, so each one must keep its width and position.
                // The layout is the D19 command, two length bytes, then the fields in the order
                // they are written below.
                using (var stream = new MemoryStream())
                {
                    var buffer = Encoding.ASCII.GetBytes(D19Command);
                    stream.Write(buffer, 0, buffer.Length);
                    // Leaves DxxLengthCount bytes open for the payload length, which is known only
                    // after every field is written. The slot is filled in at the end by rewinding
                    // the stream.
                    stream.Position += DxxLengthCount;
                    buffer = Encoding.ASCII.GetBytes(recordNumber++.ToString("D3"));
                    stream.Write(buffer, 0, buffer.Length);
                    // The group name is the kernel enum's description, upper-cased and padded to
                    // the 20-byte D19GroupNameSize.
                    buffer = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.Kernel.GetDescriptionFromEnumValue().ToUpper().ToPaddedByteArray(D19GroupNameSize);
                    stream.Write(buffer, 0, buffer.Length);
                    // Amounts are sent as whole cents in decimal text. A floor limit of 25.00
                    // becomes 2500 and then "2500". D3 only sets a minimum of three digits, so
                    // 0.50 gives "050". The int cast drops fractions of a cent, so 12.345 gives
                    // 1234.
                    var floorLimit = (int)(emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalFloorLimit * 100);
                    buffer = floorLimit.ToString("D3").ToPaddedByteArray(D19AmountSize);
                    stream.Write(buffer, 0, buffer.Length);
                    var cvmAmount = (int)(emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.CvmRequiredLimit * 100);
                    buffer = cvmAmount.ToString("D3").ToPaddedByteArray(D19AmountSize);
                    stream.Write(buffer, 0, buffer.Length);
                    // One cent is added before scaling, so a configured maximum of 100.00 is sent
                    // as 10001.
                    var maximumAmount = (int)((emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.MaximumTransactionAmount + 0.01M) * 100);
                    buffer = maximumAmount.ToString("D3").ToPaddedByteArray(D19AmountSize);
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalActionCodeDefault.ToPaddedByteArray(D19EmvTacSize);
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalActionCodeDenial.ToPaddedByteArray(D19EmvTacSize);
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalActionCodeOnline.ToPaddedByteArray(D19EmvTacSize);
                    stream.Write(buffer, 0, buffer.Length);
                    buffer = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalTransactionQualifiers.ToPaddedByteArray(D19TtqSize);
                    stream.Write(buffer, 0, buffer.Length);
                    // This is the raw index into RidConfigurations and counts skipped RIDs too, so
                    // it can differ from the record number written earlier in the same packet.
                    buffer = Encoding.ASCII.GetBytes(ridIndex.ToString("D2"));
                    stream.Write(buffer, 0, buffer.Length);
                    var value = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalCapability;
                    // An empty RID-level capability falls back to the global contactless
                    // configuration. ConfigureContactlessEmvAsync has already returned early when
                    // that global object is null.
                    buffer = string.IsNullOrEmpty(value) ? emvConfiguration.ContactlessConfiguration.TerminalCapability.ToPaddedByteArray(6) : value.ToPaddedByteArray(6);
                    stream.Write(buffer, 0, buffer.Length);
                    value = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.AdditionalTerminalCapability;
                    buffer = string.IsNullOrEmpty(value) ? emvConfiguration.ContactlessConfiguration.AdditionalTerminalCapability.ToPaddedByteArray(10) : value.ToPaddedByteArray(10);
                    stream.Write(buffer, 0, buffer.Length);
                    // Country and currency are the enum values written as at least three decimal
                    // digits, so 36 becomes "036", padded to three bytes.
                    var countryCodeNum = (int)countryCode;
                    buffer = countryCodeNum.ToString("D3").ToPaddedByteArray(D19EmvCountryCodeSize);
                    stream.Write(buffer, 0, buffer.Length);
                    var currency = (int)currencyCode;
                    buffer = currency.ToString("D3").ToPaddedByteArray(D19EmvCurrencyCodeSize);
                    stream.Write(buffer, 0, buffer.Length);
                    // The length counts only the bytes after the three-character command and the
                    // two-byte slot. The stream is rewound to offset 3 to fill the slot, and
                    // ToArray still returns the whole buffer whatever the current position is.
                    var lenght = (ushort)(stream.Position - (D19Command.Length + DxxLengthCount));
                    buffer = lenght.GetBytes(true);
                    stream.Position = D19Command.Length;
                    stream.Write(buffer, 0, buffer.Length);
                    request = stream.ToArray();
                }

                // Each record is sent and its reply checked before the next record is built, so a
                // failure leaves every later RID unwritten.
                var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
                if (responseBytes == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D19 response is null");
                }

                // Five bytes cover the three-character echoed command plus the two-character
                // status that the Substring below reads, so shorter replies are rejected before
                // that call.
                if (responseBytes.Length < D19MinimumResponseLength)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D19 response len=" + responseBytes.Length);
                }

                var response = responseBytes.ToAsciiString();

                if (!response.StartsWith(D19Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D19 response type=" + response.Substring(0, D19Command.Length));
                }

                // The status follows directly after the echoed command, and anything other than
                // "00" aborts the update.
                var error = response.Substring(D19Command.Length, D19Success.Length);
                if (!error.Equals(D19Success))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D19 error response e=" + error);
                }

                // Waits MsDelayBetweenInitializationCommands before the next command goes to the
                // pin pad.
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
            }
        }

        /// <summary>
        /// Command D17 (EEST)
        /// </summary>
        /// <param name="requestGuid">The request identifier.</param>
        /// <returns></returns>
        /// <exception cref="PinPadException"></exception>
        private async Task UpdateEestTableAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            var emvConfiguration = configurationBeginningEventArgs.EmvConfiguration;
            Log.Debug("VerifoneXPI updating EEST table", requestGuid);
            // EEST record number, counted across every AID of every contactless RID and
            // incremented once per D17 sent.
            var recordNumber = 0;
            // Position of the RID among RIDs that have a contactless configuration. It equals the
            // record number D19 later gives that RID's EMVT record, because both loops skip the
            // same RIDs in the same order.
            int emvtRecordNumber = 0;
            // Separate counter for D21 records, advanced only when a D21 is actually sent.
            int d21RecordNumber = 0;
            // Ensures D23 goes out at most once per call, for the first AID found under an
            // Amex-kernel RID.
            bool isD23Executed = false;
            foreach (var ridConfiguration in emvConfiguration.RidConfigurations)
            {
                // Skipped RIDs send nothing and do not advance emvtRecordNumber, and unlike the
                // D19 loop no delay is taken for them.
                if (ridConfiguration.ContactlessConfiguration == null)
                {
                    continue;
                }

                // An empty AidConfigurations array sends no D17 for this RID, but emvtRecordNumber
                // still advances after the loop.
                foreach (var aidConfiguration in ridConfiguration.AidConfigurations)
                {
                    byte[] request;
                    using (var stream = new MemoryStream())
                    {
                        var buffer = Encoding.ASCII.GetBytes(D17Command);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Position += DxxLengthCount;
                        // The EEST record number is written as three digits, so the first AID of
                        // the first contactless RID is "000".
                        buffer = Encoding.ASCII.GetBytes(recordNumber.ToString("D3"));
                        stream.Write(buffer, 0, buffer.Length);
                        // The AID field is the RID followed by the AID's PIX, padded to 32 bytes.
                        buffer = (ridConfiguration.Rid + aidConfiguration.Pix).ToPaddedByteArray(D17SupportedAidSize);
                        stream.Write(buffer, 0, buffer.Length);
                        // Links this EEST record to the EMVT record of its RID, written as two
                        // digits.
                        buffer = Encoding.ASCII.GetBytes(emvtRecordNumber.ToString("D2"));
                        stream.Write(buffer, 0, buffer.Length);
                        // A fixed two-character value written into every record.
                        buffer = Encoding.ASCII.GetBytes("16");
                        stream.Write(buffer, 0, buffer.Length);
                        var kernel = "";
                        // Maps the kernel enum to a two-character code, with some enum values
                        // sharing a code. A kernel not listed here aborts the whole update with a
                        // PinPadException before anything for this AID is sent.
                        switch (ridConfiguration.ContactlessConfiguration.Kernel)
                        {
                            case EmvContactlessKernel.MasterCard:
                            case EmvContactlessKernel.MasterCardWithMC:
                                kernel = "02";
                                break;
                            case EmvContactlessKernel.Visa:
                            case EmvContactlessKernel.DiscoverWithDPas:
                                kernel = "13";
                                break;
                            case EmvContactlessKernel.VisaVsdc:
                                kernel = "21";
                                break;
                            case EmvContactlessKernel.Interac:
                                kernel = "14";
                                break;
                            case EmvContactlessKernel.Amex:
                            case EmvContactlessKernel.Discover:
                                kernel = "01";
                                break;
                            case EmvContactlessKernel.Jcb:
                            case EmvContactlessKernel.Unionpay:
                                kernel = "06";
                                break;
                            default:
                                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D17 invalid kernel k=" + ridConfiguration.ContactlessConfiguration.Kernel.ToString());
                        }

                        buffer = Encoding.ASCII.GetBytes(kernel);
                        stream.Write(buffer, 0, buffer.Length);
                        // The selection indicator and prompt flags are single ASCII digits, "1"
                        // for true and "0" for false.
                        buffer = Encoding.ASCII.GetBytes(ridConfiguration.ApplicationSelectionIndicator ? "1" : "0");
                        stream.Write(buffer, 0, buffer.Length);
                        buffer = Encoding.ASCII.GetBytes(ridConfiguration.ApplicationSelectionPrompt ? "1" : "0");
                        stream.Write(buffer, 0, buffer.Length);
                        // A constant single-character field written for every record.
                        buffer = Encoding.ASCII.GetBytes("1");
                        stream.Write(buffer, 0, buffer.Length);
                        // Reuses the kernel variable for a three-digit code chosen per kernel.
                        // Unlike the first switch, an unlisted kernel falls to "000" here instead
                        // of throwing.
                        switch (ridConfiguration.ContactlessConfiguration.Kernel)
                        {
                            case EmvContactlessKernel.MasterCard:
                            case EmvContactlessKernel.MasterCardWithMC:
                                kernel = "194";
                                break;
                            case EmvContactlessKernel.Visa:
                                kernel = "128";
                                break;
                            case EmvContactlessKernel.VisaVsdc:
                                kernel = "128";
                                break;
                            case EmvContactlessKernel.Amex:
                                kernel = "193";
                                break;
                            case EmvContactlessKernel.Discover:
                                kernel = "080";
                                break;
                            case EmvContactlessKernel.Jcb:
                            case EmvContactlessKernel.Unionpay:
                                kernel = "192";
                                break;
                            case EmvContactlessKernel.DiscoverWithDPas:
                                kernel = "164";
                                break;
                            case EmvContactlessKernel.Interac:
                                kernel = "224";
                                break;
                            default:
                                kernel = "000";
                                break;
                        }

                        buffer = Encoding.ASCII.GetBytes(kernel);
                        stream.Write(buffer, 0, buffer.Length);
                        // Same length back-fill as D19: the count excludes the command and the
                        // two-byte slot, and the slot at offset 3 is filled afterwards.
                        var lenght = (ushort)(stream.Position - (D17Command.Length + DxxLengthCount));
                        buffer = lenght.GetBytes(true);
                        stream.Position = D17Command.Length;
                        stream.Write(buffer, 0, buffer.Length);
                        request = stream.ToArray();
                    }

                    // The D17 reply is checked before any D21 or D23 for the same AID, so those
                    // commands go out only after the EEST record has been accepted.
                    var responseBytes = await this.Transport.WriteReadPacketAsync(request, NonUserInputTimeout);
                    if (responseBytes == null)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D17 response is null");
                    }

                    if (responseBytes.Length < D17MinimumResponseLength)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D17 response len=" + responseBytes.Length);
                    }

                    var response = responseBytes.ToAsciiString();

                    if (!response.StartsWith(D17Command))
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D17 response type=" + response.Substring(0, D17Command.Length));
                    }

                    var error = response.Substring(D17Command.Length, D17Success.Length);
                    if (!error.Equals(D17Success))
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D17 error response e=" + error);
                    }

                    // D21 is sent only when the AID has a payPassContactlessConfiguration and the
                    // RID's kernel is EmvContactlessKernel.Amex or EmvContactlessKernel.Discover.
                    // It receives its own counter plus the current EEST record number, so it
                    // refers to the record just written.
                    if (aidConfiguration.payPassContactlessConfiguration != null && (ridConfiguration.ContactlessConfiguration.Kernel == EmvContactlessKernel.Amex || ridConfiguration.ContactlessConfiguration.Kernel == EmvContactlessKernel.Discover))
                    {
                        await this.UpdateMCATTableAsync(aidConfiguration, d21RecordNumber, recordNumber, requestGuid, configurationBeginningEventArgs);
                        d21RecordNumber++;
                    }

                    // Runs once per call, for the first AID under an Amex-kernel RID, passing the
                    // current EEST record number. The flag stops later Amex-kernel AIDs from
                    // sending it again.
                    if (!isD23Executed && ridConfiguration.ContactlessConfiguration.Kernel == EmvContactlessKernel.Amex)
                    {
                        //D23 Update the Master Card Reader Transaction Limit table
                        await this.UpdateMCRTTableAsync(ridConfiguration, recordNumber, requestGuid);
                        isD23Executed = true;
                    }

                    // The increment comes after the D21 and D23 calls so that both receive this
                    // AID's record number, not the next one.
                    recordNumber++;
                }

                // Command D19
                emvtRecordNumber++;

                // The pause comes once per RID, after all its AIDs, not after each D17. D21 and
                // D23 take their own pauses.
                await Task.Delay(this.MsDelayBetweenInitializationCommands);
            }
        }
    }
}
