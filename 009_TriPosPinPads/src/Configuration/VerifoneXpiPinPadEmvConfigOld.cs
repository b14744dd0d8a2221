/*
 * Writes a complete EMV setup to a pin pad as a fixed series of "Dxx" command packets, each
 * answered by a reply that must echo the command and then carry "00". ConfigEmvAsync fixes the
 * order: clear CA keys (D12), size the tables (D16), write one D15 record and ten D13 AID slots
 * per RID, load CA keys (D11), write one D14 record per RID, then the contactless tables (D17,
 * D21, D23, D19, D22), reader start-up (D18) and PIN bypass (D01). Most binary packets are built
 * in a MemoryStream with two bytes reserved after the command and filled with the payload length
 * at the end. Record numbers follow the position in RidConfigurations, so the EST, MVT and EMVT
 * entries for one RID line up across commands. ConfigureEmvOptionalFlagsAsync is a separate public
 * step that goes through the request handler instead of raw packets.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Requests.Xpi;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Configuration
{
    public class VerifoneXpiPinPadEmvConfigOld : IPinPadEmvConfig
    {
        /// <summary>
        /// Order matters: CreateEmvTablesAsync walks Enum.GetValues, which returns Est, Mvt, Eest,
        /// Emvt in declared value order, so the D16 creation packets go out in that order.
        /// </summary>
        private enum EmvTableType
        {
            Est,
            Mvt,
            Eest,
            Emvt
        }

        /// <summary>
        /// Used only by WriteReadPacketWithChecksAsync to reject short replies; the binary Dxx
        /// builders below send through Transport directly and run their own null, length, echo and
        /// result-code checks.
        /// </summary>
        protected readonly IPacketValidator PacketValidator;

        /// <summary>
        /// Timeout for commands that need no customer input; every table-writing Dxx command and
        /// the D01 PIN-bypass packet use it.
        /// </summary>
        protected const int NonUserInputTimeout = 10000; // 10 seconds

        /// <summary>
        /// Used for the D18 reader start-up and for the optional-flags request.
        /// </summary>
        protected const int UserInputTimeout = 60000; // 60 seconds

        protected const int UserInputWithFixedSixtySecondTimeout = 75000; // 75 seconds


        /// <summary>
        /// Default pause, in milliseconds, between consecutive pad commands; copied into
        /// MsDelayBetweenInitializationCommands, which subclasses may change.
        /// </summary>
        private const int MSDelayBetweenInitCommands = 5;

        private const string D12Command = "D12";

        private const string D12Success = "00";

        /// <summary>
        /// ClearCaPublicKeyFilesAsync logs this result code instead of throwing, so this one error
        /// code does not stop configuration.
        /// </summary>
        private const string D12ErrorReadingFile = "05";

        /// <summary>
        /// Each minimum length of 5 covers the three-character command echo plus the two-character
        /// result code read by Substring, e.g. a reply of "D1200".
        /// </summary>
        private const int D12MinimumResponseLength = 5;

        private const string D16Command = "D16";

        private const string D16Success = "00";

        private const int D16MinimumResponseLength = 5;

        /// <summary>
        /// Table codes appended after "D16". The "01" and "02" values are also reused as kernel
        /// codes in UpdateEestTableAsync.
        /// </summary>
        private const string D16EstTable = "01";

        private const string D16MvtTable = "02";

        private const string D16EestTable = "03";

        private const string D16EmvtTable = "04";

        private const string D13Command = "D13";

        private const string D13Success = "00";

        private const int D13MinimumResponseLength = 5;

        /// <summary>
        /// Every RID always gets exactly this many D13 packets: configured AIDs fill the first
        /// slots and blank records fill the rest.
        /// </summary>
        private const int D13MaximumNumberOfAids = 10;

        /// <summary>
        /// Fixed widths of the padded D13 fields; D13 has no length prefix, so its layout is fully
        /// fixed.
        /// </summary>
        private const int D13AidLength = 32;

        private const int D13AvnLength = 6;

        private const int D13NameLength = 16;

        private const string D11Command = "D11";

        private const string D11Success = "00";

        private const int D11MinimumResponseLength = 5;

        private const string D15Command = "D15";

        private const string D15Success = "00";

        private const int D15MinimumResponseLength = 5;

        /// <summary>
        /// Two bytes reserved right after each three-character command; the builder fills them with
        /// the payload length once the packet is complete.
        /// </summary>
        private const int DxxLengthCount = 2;

        /// <summary>
        /// Sent as "002" in D11, giving the length of the two-hex-digit key index that follows it.
        /// </summary>
        private const int CxxLengthCount = 2;

        private const string D14Command = "D14";

        private const string D14Success = "00";

        private const int D14MinimumResponseLength = 5;

        /// <summary>
        /// D14 field widths. In the D14 builder each padded string field is followed by one zero
        /// byte from ms.Position++, so it takes its width plus one.
        /// </summary>
        private const int D14EmvTacSize = 11;

        private const int D14EmvMaxTdolSize = 65;

        private const int D14EmvMaxDdolSize = 65;

        private const int D14EmvCountryCodeSize = 5;

        private const int D14EmvCurrencyCodeSize = 5;

        private const int D14EmvTermCapabilitiesSize = 7;

        private const int D14EmvAddTermCapabilitiesSize = 11;

        private const int D14EmvTermTypeSize = 3;

        private const int D14EmvMerchCatCodeSize = 5;

        private const int D14EmvTermCatCodeSize = 3;

        private const int D14EmvTermIdSize = 8;

        private const int D14EmvMerchIdSize = 15;

        private const int D14EmvAcquIdSize = 13;

        private const int D14EmvCapkIndSize = 2;

        private const int D14FlagSize = 1;

        private const int D14TimeoutSize = 3;

        private const int D14PinFormatSize = 1;

        private const int D14SecScriptNumSize = 1;

        private const int D14PinMacroNumSize = 2;

        private const string D19Command = "D19";

        private const string D19Success = "00";

        private const int D19MinimumResponseLength = 5;

        /// <summary>
        /// D19 widths, also reused elsewhere: the group-name width for the D21 UDOL and the blank
        /// D22 field, and the amount width for the D21 and D23 amounts.
        /// </summary>
        private const int D19GroupNameSize = 20;

        private const int D19AmountSize = 12;

        private const int D19EmvTacSize = 10;

        private const int D19TtqSize = 8;

        private const int D19EmvTermCapabilitiesSize = 6;

        private const int D19EmvAddTermCapabilitiesSize = 10;

        private const int D19EmvCountryCodeSize = 3;

        private const int D19EmvCurrencyCodeSize = 3;

        private const string D17Command = "D17";

        private const string D17Success = "00";

        private const int D17MinimumResponseLength = 5;

        /// <summary>
        /// Width of the RID+PIX AID string in each D17 record.
        /// </summary>
        private const int D17SupportedAidSize = 32;

        private const string D21Command = "D21";

        private const string D21Success = "00";

        private const int D21MinimumResponseLength = 5;

        private const string D22Command = "D22";

        private const string D22Success = "00";

        private const int D22MinimumResponseLength = 5;

        private const string D23Command = "D23";

        private const string D23Success = "00";

        private const int D23MinimumResponseLength = 5;

        /// <summary>
        /// Carries both the string packets (D12, D16, D01, D18) and the byte-array packets built
        /// below; each call sends one packet and awaits one reply.
        /// </summary>
        protected IPinPadTransport Transport { get; set; }

        /// <summary>
        /// Pause placed after almost every command; the protected setter lets a subclass lengthen
        /// or zero it.
        /// </summary>
        protected int MsDelayBetweenInitializationCommands { get; set; } = MSDelayBetweenInitCommands;

        /// <summary>
        /// Used only by ConfigureEmvOptionalFlagsAsync.
        /// </summary>
        protected IRequestHandler requestHandler;

        /// <summary>
        /// Stores the dependencies as given. ConfigEmvAsync later calls Display without a null
        /// check, while ConfigureEmvOptionalFlagsAsync skips the display when it is null.
        /// </summary>
        public VerifoneXpiPinPadEmvConfigOld(IPinPadTransport transport,
            IPinPadDisplay display,
            IPacketValidator packetValidator,
            IRequestHandler requestHandler)
        {
            PacketValidator = packetValidator;

            Transport = transport;

            Display = display;
            this.requestHandler = requestHandler;
        }

        public IPinPadDisplay Display { get; set; }

        public bool RebootDevice { get; set; }

        /// <summary>
        /// Runs the steps strictly in sequence and stops at the first PinPadException, leaving the
        /// later steps unsent. CA keys are cleared before new ones are loaded, and D16 sets each
        /// table's record count before the EST, MVT and contactless records are written. The
        /// contract argument is not read here.
        /// </summary>
        public virtual async Task ConfigEmvAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid, IPinPadEmvContract contract)
        {

            // PinPadTransport.StringUs separates the text segments shown on the pad.
            await Display.DisplayTextAsync(
                $"CONFIGURING{PinPadTransport.StringUs}{PinPadTransport.StringUs}PLEASE WAIT...", -1, requestGuid);

            await Task.Delay(MsDelayBetweenInitializationCommands);


            await ConfigureClearCaPublicKeysAsync(configurationBeginningEventArgs, requestGuid);
            await ConfigureCreateEmvTablesAsync(configurationBeginningEventArgs, requestGuid);
            await ConfigureUpdateEstTableAsync(configurationBeginningEventArgs, requestGuid);
            await ConfigureLoadCaPublicKeysAsync(configurationBeginningEventArgs, requestGuid);
            await ConfigureUpdateMvtTableAsync(configurationBeginningEventArgs, requestGuid);
            await ConfigureContactlessEmvAsync(configurationBeginningEventArgs, requestGuid);
            await ConfigureEmvPinBypassAsync(configurationBeginningEventArgs, requestGuid);

        }

        private async Task ConfigureClearCaPublicKeysAsync(
            ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI clearing CA public keys", requestGuid);

            await ClearCaPublicKeyFilesAsync(requestGuid);
            await Task.Delay(MsDelayBetweenInitializationCommands);
        }

        private async Task ConfigureCreateEmvTablesAsync(
            ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI creating EMV tables", requestGuid);

            await CreateEmvTablesAsync(configurationBeginningEventArgs.EmvConfiguration);
        }

        private async Task ConfigureUpdateEstTableAsync(
            ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating EST table", requestGuid);

            // The record number sent is the RID's position in RidConfigurations, the same index
            // D14 and D19 use, so records for one RID line up. Example: two RIDs give two D15
            // packets and twenty D13 packets.
            int ridIndex = 0;

            while (ridIndex < configurationBeginningEventArgs.EmvConfiguration.RidConfigurations.Length)
            {
                await Display.DisplayTextAsync(
                    $"UPDATING{PinPadTransport.StringUs}EST TABLE {ridIndex}{PinPadTransport.StringUs}{PinPadTransport.StringUs}PLEASE WAIT...", -1, requestGuid);

                await Task.Delay(MsDelayBetweenInitializationCommands);

                await UpdateEstTableAsync(
                    ridIndex, configurationBeginningEventArgs.EmvConfiguration.RidConfigurations[ridIndex].Name,
                    configurationBeginningEventArgs.EmvConfiguration.RidConfigurations[ridIndex].Rid);

                await Task.Delay(MsDelayBetweenInitializationCommands);

                // Runs after the RID's D15 header, with the same record number, so the ten AID
                // slots attach to that record.
                await UpdateAidInEstTable(ridIndex, configurationBeginningEventArgs.EmvConfiguration.RidConfigurations[ridIndex], requestGuid);

                await Task.Delay(MsDelayBetweenInitializationCommands);

                ridIndex++;
            }
        }

        private async Task ConfigureLoadCaPublicKeysAsync(

            ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            // A null key list skips all D11 packets; the D12 clear already ran, so the pad is left
            // with no CA keys loaded.
            if (configurationBeginningEventArgs.EmvConfiguration.CaPublicKeys == null)
            {
                return;
            }

            Log.Debug("VerifoneXPI loading CA public keys", requestGuid);

            await Display.DisplayTextAsync(
                $"LOADING{PinPadTransport.StringUs}CA PUBLIC KEYS{PinPadTransport.StringUs}{PinPadTransport.StringUs}PLEASE WAIT...", -1, requestGuid);

            // One D11 packet per key, in list order; a failed key throws and the rest are not
            // sent.
            foreach (var caPublicKey in configurationBeginningEventArgs.EmvConfiguration.CaPublicKeys)
            {
                await CreateCaPublicKeyFileAsync(caPublicKey);

                await Task.Delay(MsDelayBetweenInitializationCommands);
            }
        }

        private async Task ConfigureUpdateMvtTableAsync(
            ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            await UpdateMvtTableAsync(
                configurationBeginningEventArgs.EmvConfiguration,
                configurationBeginningEventArgs.CountryCode,
                configurationBeginningEventArgs.CurrencyCode,
                configurationBeginningEventArgs.MerchantCategoryCode,
                configurationBeginningEventArgs.TerminalCategoryCode,
                requestGuid);
        }

        private async Task ConfigureContactlessEmvAsync(
            ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            // No top-level contactless configuration means no contactless tables and no D18
            // start-up.
            if (configurationBeginningEventArgs.EmvConfiguration.ContactlessConfiguration == null)
            {
                return;
            }

            // The EEST, EMVT and MCCT tables are written only when contactless EMV is enabled, but
            // D18 below still runs whenever the top-level contactless configuration exists.
            if (configurationBeginningEventArgs.EmvContactlessEnabled)
            {
                await UpdateEestTableAsync(configurationBeginningEventArgs.EmvConfiguration, requestGuid);
                await UpdateEmvtTableAsync(
                    configurationBeginningEventArgs.EmvConfiguration,
                    configurationBeginningEventArgs.CountryCode,
                    configurationBeginningEventArgs.CurrencyCode, requestGuid);

                await UpdateMCCTTableAsync(requestGuid);
            }
            await ConfigureInitializeContactlessReaderAsync(requestGuid);
        }

        private async Task ConfigureEmvPinBypassAsync(
            ConfigurationEvent configurationBeginningEventArgs,
            Guid requestGuid)
        {
            Log.Debug("VerifoneXPI configuring EMV PIN bypass", requestGuid);

            // The packet is "D01" followed by "1". The reply only has to be at least 2 bytes and
            // begin with "00"; it is not checked for a "D01" echo.
            var packet = new StringBuilder("D01");

            packet.Append("1");

            var r = await WriteReadPacketStringWithChecksAsync(packet.ToString(), NonUserInputTimeout, 2);

            if (!r.StartsWith("00")) { throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D01 response code={r}"); }

            await Task.Delay(MsDelayBetweenInitializationCommands);
        }

        /// <summary>
        /// Sends "D1200" as a string packet. A reply of "00" or "05" after the echo lets
        /// configuration go on; any other code throws.
        /// </summary>
        private async Task ClearCaPublicKeyFilesAsync(Guid requestGuid)
        {
            var packet = new StringBuilder(D12Command);

            packet.Append("00");

            var d12Response = await Transport.WriteReadPacketAsync(packet.ToString(), NonUserInputTimeout);

            // Null and short replies are rejected before Substring, which would otherwise throw on
            // a reply shorter than five characters.
            if (d12Response == null) { throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D12 response is null"); }

            if (d12Response.Length < D12MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D12 response len={d12Response.Length}");
            }

            var d12Result = d12Response.ToAsciiString();

            if (!d12Result.StartsWith(D12Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D12 response type={d12Result.Substring(0, D12Command.Length)}");
            }

            // The two characters right after the "D12" echo hold the result code.
            var e = d12Result.Substring(D12Command.Length, D12Success.Length);

            if (e == D12ErrorReadingFile)
            {
                Log.Debug($"VerifoneXPI D12 error response {nameof(e)}={e}", requestGuid);
            }
            else if (e != D12Success)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D12 error response {nameof(e)}={e}");
            }
        }

        private async Task CreateEmvTablesAsync(EmvConfiguration emvConfiguration)
        {
            foreach (EmvTableType emvTableType in Enum.GetValues(typeof(EmvTableType)))
            {
                var packet = new StringBuilder(D16Command);
                // EST, MVT and EMVT are sized to the RID count; only EEST, set in its case below,
                // uses a different count.
                var numberOfRecords = emvConfiguration.RidConfigurations.Length;

                switch (emvTableType)
                {
                    case EmvTableType.Est:
                        packet.Append(D16EstTable);
                        break;

                    case EmvTableType.Mvt:
                        packet.Append(D16MvtTable);
                        break;

                    case EmvTableType.Eest:
                        packet.Append(D16EestTable);
                        // EEST holds one record per AID, so its size is the total AID count over
                        // every RID. Example: RIDs with 3 and 2 AIDs give EST 002, MVT 002, EEST
                        // 005, EMVT 002.
                        numberOfRecords = emvConfiguration.RidConfigurations.Sum(emvRidConfiguration => emvRidConfiguration.AidConfigurations.Length);
                        break;

                    case EmvTableType.Emvt:
                        packet.Append(D16EmvtTable);
                        break;

                    default:
                        break;
                }

                // "D3" pads to three digits, so five records give "D1603005"; a count above 999
                // would produce four digits.
                packet.AppendFormat("{0:D3}", numberOfRecords);

                // The string helper applies PacketValidator with a minimum of 5 before the echo
                // and result-code checks below.
                var r = await WriteReadPacketStringWithChecksAsync(packet.ToString(), NonUserInputTimeout,
                    D16MinimumResponseLength);

                if (!r.StartsWith(D16Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        $"VerifoneXPI D16 response type={r.Substring(0, D16Command.Length)}");
                }

                if (r.Substring(D16Command.Length, D16Success.Length) != D16Success)
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        $"VerifoneXPI D16 error response e={r.Substring(D16Command.Length, D16Success.Length)}");
                }

                await Task.Delay(MsDelayBetweenInitializationCommands);
            }
        }

        /// <summary>
        /// Sends exactly D13MaximumNumberOfAids packets for one EST record. Slot numbers run "01"
        /// to "10", and the record number is the RID index as two digits. Slots past the configured
        /// AIDs carry a blank AID, AVN and name, and AIDs past the tenth are never sent. Example: a
        /// RID with 3 AIDs sends slots 01–03 with data and 04–10 blank.
        /// </summary>
        private async Task UpdateAidInEstTable(int recordNumber,
            EmvRidConfiguration emvRidConfiguration, Guid requestGuid)
        {
            int emvAidIndex = 0;

            while (emvAidIndex < D13MaximumNumberOfAids)
            {
                EmvAidConfiguration emvAidConfiguration;

                if (emvAidIndex < emvRidConfiguration.AidConfigurations.Length)
                {
                    emvAidConfiguration = emvRidConfiguration.AidConfigurations[emvAidIndex];
                }
                else
                {
                    // A placeholder with empty strings, so the padding calls below have non-null
                    // input for blank slots.
                    emvAidConfiguration = new EmvAidConfiguration
                    {
                        ApplicationVersionNumber = string.Empty,
                        Name = string.Empty,
                        Pix = string.Empty
                    };
                }

                var packet = default(byte[]);

                using (var ms = new MemoryStream())
                {
                    var buf = Encoding.ASCII.GetBytes(D13Command);

                    ms.Write(buf, 0, buf.Length);

                    buf = Encoding.ASCII.GetBytes(recordNumber.ToString("D2"));

                    ms.Write(buf, 0, buf.Length);

                    buf = Encoding.ASCII.GetBytes((emvAidIndex + 1).ToString("D2"));

                    ms.Write(buf, 0, buf.Length);

                    // The AID is the RID and PIX joined together, padded to 32; blank slots get an
                    // all-padding field.
                    buf = emvAidIndex < emvRidConfiguration.AidConfigurations.Length ? (emvRidConfiguration.Rid + emvAidConfiguration.Pix).ToPaddedByteArray(D13AidLength) : string.Empty.ToPaddedByteArray(D13AidLength);

                    ms.Write(buf, 0, buf.Length);

                    // Virtual hook whose bytes land between the AID and the AVN; a subclass that
                    // changes their size shifts every later field.
                    buf = GetAllowPartialNameBytes(emvRidConfiguration, emvAidConfiguration);

                    ms.Write(buf, 0, buf.Length);

                    buf = emvAidConfiguration.ApplicationVersionNumber.ToPaddedByteArray(D13AvnLength);

                    ms.Write(buf, 0, buf.Length);

                    // A second AVN-width field, always blank.
                    buf = string.Empty.ToPaddedByteArray(D13AvnLength);

                    ms.Write(buf, 0, buf.Length);
                    buf = emvAidConfiguration.Name.ToPaddedByteArray(D13NameLength);

                    ms.Write(buf, 0, buf.Length);

                    packet = ms.ToArray();
                }

                // Sent as a byte array with no length prefix, unlike the D11, D14, D15, D17, D19,
                // D21, D22 and D23 packets.
                var r = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

                if (r == null) { throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D13 response is null"); }

                // A short D13 reply raises OpsFault, as D14, D17, D19 and D21 do; the D11, D12,
                // D15, D22 and D23 length failures raise Error.
                if (r.Length < D13MinimumResponseLength)
                {
                    throw new PinPadException(PinPadErrorCode.OpsFault, $"VerifoneXPI D13 response len={r.Length}");
                }

                var s = r.ToAsciiString();

                if (!s.StartsWith(D13Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        $"VerifoneXPI D13 response type={s.Substring(0, D13Command.Length)}");
                }

                if (s.Substring(D13Command.Length, D13Success.Length) != D13Success)
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        $"VerifoneXPI D13 error response e={s.Substring(D13Command.Length, D13Success.Length)}");
                }

                await Task.Delay(MsDelayBetweenInitializationCommands);

                emvAidIndex++;
            }
        }

        /// <summary>
        /// Writes the D15 header for one EST record: record number, a zero int, a 36-byte label,
        /// the RID, a file-style name built from the RID, the record number as a binary int, and 31
        /// blank bytes. The limits are checked before anything is sent.
        /// </summary>
        private async Task UpdateEstTableAsync(int recordNumber, string label, string rid)
        {
            if (label.Length > 36)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D15 label too long");
            }

            // D15MinimumResponseLength + 6 is 11, so the RID may have at most 11 characters, the
            // width of its field below.
            if (rid.Length > D15MinimumResponseLength + 6)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D15 RID too long");
            }

            var packet = default(byte[]);

            using (var ms = new MemoryStream())
            {
                var buf = Encoding.ASCII.GetBytes(D15Command);

                ms.Write(buf, 0, buf.Length);

                // Skipping ahead leaves two bytes for the length. MemoryStream zero-fills the gap
                // when the next Write extends the stream, and the bytes are overwritten at the
                // end.
                ms.Position += DxxLengthCount;

                buf = Encoding.ASCII.GetBytes(recordNumber.ToString("D2"));

                ms.Write(buf, 0, buf.Length);

                buf = 0.GetBytes(false);

                ms.Write(buf, 0, buf.Length);

                buf = label.ToPaddedByteArray(36);

                ms.Write(buf, 0, buf.Length);

                // The RID field is padded explicitly with 0x00, while the other fields use
                // ToPaddedByteArray's default pad.
                buf = rid.ToPaddedByteArray(D15MinimumResponseLength + 6, 0x00);

                ms.Write(buf, 0, buf.Length);

                // The RID with ".CSN" appended, padded to 32 (5 + 27); a RID "ABC" gives
                // "ABC.CSN".
                buf = (rid + ".CSN").ToPaddedByteArray(D15MinimumResponseLength + 27);

                ms.Write(buf, 0, buf.Length);

                buf = recordNumber.GetBytes(false);

                ms.Write(buf, 0, buf.Length);

                buf = string.Empty.ToPaddedByteArray(31);

                ms.Write(buf, 0, buf.Length);

                // Sets the stream length to the current position before the length is computed, so
                // the packet ends exactly after the last blank field.
                ms.SetLength(ms.Position);

                // The length counts only the payload after the command and the two length bytes,
                // then goes back to offset 3 to fill the reserved slot.
                var l = (ushort)(ms.Position - (D15Command.Length + DxxLengthCount));

                buf = l.GetBytes();

                ms.Position = D15Command.Length;

                ms.Write(buf, 0, buf.Length);

                packet = ms.ToArray();
            }

            var d15Response = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

            if (d15Response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D15 response is null");
            }

            if (d15Response.Length < D15MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D15 response len={d15Response.Length}");
            }

            var r = d15Response.ToAsciiString();

            if (!r.StartsWith(D15Command))
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D15 response type={r.Substring(0, D15Command.Length)}");
            }

            if (r.Substring(D15Command.Length, D15Success.Length) != D15Success)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D15 error response e={r.Substring(D15Command.Length, D15Success.Length)}");
            }
        }

        /// <summary>
        /// Builds one D11 CA-key packet of ASCII length headers and raw binary values: RID length
        /// and RID, "002" and the index, modulus length and modulus bytes, exponent length and
        /// bytes, the hash bytes, an FS separator and the expiry, with a back-filled payload
        /// length.
        /// </summary>
        private async Task CreateCaPublicKeyFileAsync(CaPublicKey caPublicKey)
        {
            var packet = default(byte[]);

            using (var ms = new MemoryStream())
            {
                var buf = Encoding.ASCII.GetBytes(D11Command);

                ms.Write(buf, 0, buf.Length);

                ms.Position += DxxLengthCount;

                // The RID's character count in three digits, e.g. a 10-character RID gives "010".
                buf = Encoding.ASCII.GetBytes(caPublicKey.Rid.Length.ToString("D3"));

                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(caPublicKey.Rid);

                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes((CxxLengthCount).ToString("D3"));

                ms.Write(buf, 0, buf.Length);

                // The index as two uppercase hex digits, e.g. 9 gives "09" and 15 gives "0F"; a
                // value above 255 would give three digits.
                buf = Encoding.ASCII.GetBytes(caPublicKey.Index.ToString("X2"));

                ms.Write(buf, 0, buf.Length);

                // The modulus is held as hex text, so its byte count is half its character count,
                // e.g. 496 hex characters give "248".
                buf = Encoding.ASCII.GetBytes((caPublicKey.Modulus.Length / 2).ToString("D3"));

                ms.Write(buf, 0, buf.Length);

                // The modulus, exponent and hash go out as raw binary bytes, not hex text, so the
                // packet mixes ASCII and binary data.
                buf = caPublicKey.Modulus.HexToByteArray();

                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(caPublicKey.ExponentBytes.Length.ToString("D3"));

                ms.Write(buf, 0, buf.Length);

                buf = caPublicKey.ExponentBytes;

                ms.Write(buf, 0, buf.Length);

                // The hash has no length header; the FS separator after it marks where the expiry
                // field starts.
                buf = caPublicKey.Sha1Hash.HexToByteArray();

                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(PinPadTransport.StringFs);

                ms.Write(buf, 0, buf.Length);

                // The expiry is sent as six digits: day, month and two-digit year.
                buf = Encoding.ASCII.GetBytes(caPublicKey.ExpirationDate.ToString("ddMMyy"));

                ms.Write(buf, 0, buf.Length);

                // The payload length excludes "D11" and the two length bytes themselves.
                var l = (ushort)(ms.Position - (D11Command.Length + DxxLengthCount));

                buf = l.GetBytes();

                ms.Position = D11Command.Length;

                ms.Write(buf, 0, buf.Length);

                packet = ms.ToArray();
            }

            var d11Response = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

            if (d11Response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D11 response is null");
            }

            if (d11Response.Length < D11MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D11 response len={d11Response.Length}");
            }

            var r = d11Response.ToAsciiString();

            if (!r.StartsWith(D11Command))
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D11 response type={r.Substring(0, D11Command.Length)}");
            }

            if (r.Substring(D11Command.Length, D11Success.Length) != D11Success)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D11 error response e={r.Substring(D11Command.Length, D11Success.Length)}");
            }
        }

        /// <summary>
        /// Sends one D14 record per RID. Each record mixes binary shorts and ints with fixed-width
        /// padded strings, and most strings are followed by one zero byte. Per-RID values come from
        /// that RID's configuration, while country, currency, capabilities, category codes and
        /// auto-select are the same in every record. The first failing reply throws and later RIDs
        /// are not sent.
        /// </summary>
        private async Task UpdateMvtTableAsync(
            EmvConfiguration emvConfiguration, CountryCode countryCode, CurrencyCodeDto currencyCode,
            string merchantCategoryCode, string terminalCategoryCode, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating MVT table", requestGuid);

            var ridIndex = 0;

            while (ridIndex < emvConfiguration.RidConfigurations.Length)
            {
                var packet = default(byte[]);

                using (var ms = new MemoryStream())
                {
                    var buf = Encoding.ASCII.GetBytes(D14Command);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position += DxxLengthCount;

                    // The record number is the RID index, matching the D15 record written for the
                    // same RID.
                    buf = Encoding.ASCII.GetBytes((ridIndex).ToString("D2"));

                    ms.Write(buf, 0, buf.Length);

                    // Fixed binary values sent unchanged in every record; GetBytes(false)
                    // serializes them.
                    buf = ((short)-1).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)-1).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)1).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)emvConfiguration.RidConfigurations[ridIndex].RandomSelectionTargetPercentage).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    // Amounts are scaled to hundredths and truncated by the int cast, e.g. 25.00
                    // gives 2500 and 15.999 gives 1599.
                    buf = ((int)(emvConfiguration.RidConfigurations[ridIndex].TerminalFloorLimit * 100)).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((int)(emvConfiguration.RidConfigurations[ridIndex].RandomSelectionThreshold * 100)).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)emvConfiguration.RidConfigurations[ridIndex].RandomSelectionMaximumTargetPercentage).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)0).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    // The same zero short is written a second time, so two consecutive zero shorts
                    // go into the packet.
                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)0).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    // Each TAC is padded to 11, and the Position++ after it leaves one zero byte,
                    // so the field takes 12 bytes.
                    buf = emvConfiguration.RidConfigurations[ridIndex].TerminalActionCodeDefault.ToPaddedByteArray(D14EmvTacSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = emvConfiguration.RidConfigurations[ridIndex].TerminalActionCodeDenial.ToPaddedByteArray(D14EmvTacSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = emvConfiguration.RidConfigurations[ridIndex].TerminalActionCodeOnline.ToPaddedByteArray(D14EmvTacSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = emvConfiguration.RidConfigurations[ridIndex].DefaultTransactionCertificateDataObjectList.ToPaddedByteArray(D14EmvMaxTdolSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = emvConfiguration.RidConfigurations[ridIndex].DefaultDynamicDataAuthenticationDataObjectList.ToPaddedByteArray(D14EmvMaxDdolSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = ((short)-1).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    // AutoSelectApplication is a top-level setting, so every RID's record carries
                    // the same 1 or 0.
                    buf = ((ushort)(emvConfiguration.AutoSelectApplication ? 1 : 0)).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = 0.GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    // The country code's numeric value in four digits, padded to 5, e.g. 36 gives
                    // "0036"; D19 uses three digits for the same value.
                    var s = ((int)countryCode).ToString("D4").ToPaddedByteArray(D14EmvCountryCodeSize);

                    ms.Write(s, 0, s.Length);

                    ms.Position++;

                    var z = ((int)currencyCode).ToString("D4").ToPaddedByteArray(D14EmvCurrencyCodeSize);

                    ms.Write(z, 0, z.Length);

                    ms.Position++;

                    buf = emvConfiguration.TerminalCapability.ToPaddedByteArray(D14EmvTermCapabilitiesSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = emvConfiguration.AdditionalTerminalCapability.ToPaddedByteArray(D14EmvAddTermCapabilitiesSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    // Fixed literal sent for every RID.
                    buf = "22".ToPaddedByteArray(D14EmvTermTypeSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    // Guards against null: a null or empty code becomes a blank field of the same
                    // width.
                    buf = string.IsNullOrEmpty(merchantCategoryCode) ? string.Empty.ToPaddedByteArray(D14EmvMerchCatCodeSize) : merchantCategoryCode.ToPaddedByteArray(D14EmvMerchCatCodeSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = string.IsNullOrEmpty(terminalCategoryCode)
                        ? string.Empty.ToPaddedByteArray(D14EmvTermCatCodeSize)
                        : terminalCategoryCode.ToPaddedByteArray(D14EmvTermCatCodeSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    // The terminal ID and merchant ID fields are always sent blank.
                    buf = string.Empty.ToPaddedByteArray(D14EmvTermIdSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = string.Empty.ToPaddedByteArray(D14EmvMerchIdSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = emvConfiguration.RidConfigurations[ridIndex].AcquirerId.ToPaddedByteArray(D14EmvAcquIdSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    // Fixed literals from here on are the same for every record.
                    buf = "FF".ToPaddedByteArray(D14EmvCapkIndSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = "1".ToPaddedByteArray(D14FlagSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    // 60 formatted as "060" and padded to the width given by D14EmvTermTypeSize.
                    buf = 60.ToString("D3").ToPaddedByteArray(D14EmvTermTypeSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = "0".ToPaddedByteArray(D14PinFormatSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = "0".ToPaddedByteArray(D14SecScriptNumSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = "0".ToPaddedByteArray(D14PinMacroNumSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = "0".ToPaddedByteArray(D14FlagSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = "0".ToPaddedByteArray(D14PinMacroNumSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = "0".ToPaddedByteArray(D14FlagSize);

                    ms.Write(buf, 0, buf.Length);

                    ms.Position++;

                    buf = ((short)0).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)0).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)0).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)0).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    // Virtual block in the middle of the packet. Whatever it writes shifts all
                    // later fields, and the length computed below includes it.
                    GetStringRFUs(ms);

                    buf = ((ushort)2).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)0).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    buf = ((short)0).GetBytes(false);

                    ms.Write(buf, 0, buf.Length);

                    // Back-fills the payload length into the two bytes reserved after "D14".
                    var l = (ushort)(ms.Position - (D14Command.Length + DxxLengthCount));

                    buf = l.GetBytes();

                    ms.Position = D14Command.Length;

                    ms.Write(buf, 0, buf.Length);

                    packet = ms.ToArray();
                }

                var d14Response = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

                if (d14Response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D14 response is null");
                }

                if (d14Response.Length < D14MinimumResponseLength)
                {
                    throw new PinPadException(PinPadErrorCode.OpsFault,
                        $"VerifoneXPI D14 response len={d14Response.Length}");
                }

                var r = d14Response.ToAsciiString();

                if (!r.StartsWith(D14Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        $"VerifoneXPI D14 response type={r.Substring(0, D14Command.Length)}");
                }

                if (r.Substring(D14Command.Length, D14Success.Length) != D14Success)
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        $"VerifoneXPI D14 error response e={r.Substring(D14Command.Length, D14Success.Length)}");
                }

                await Task.Delay(MsDelayBetweenInitializationCommands);

                ridIndex++;
            }
        }

        /// <summary>
        /// Writes three blank 25-byte fields (5 × 5), each followed by one zero byte. The last
        /// Position++ only takes effect because the caller writes more data after it, and
        /// MemoryStream zero-fills the skipped byte.
        /// </summary>
        protected virtual void GetStringRFUs(MemoryStream reqStream)
        {
            var buf = string.Empty.ToPaddedByteArray(D14EmvMerchCatCodeSize * 5);

            reqStream.Write(buf, 0, buf.Length);

            reqStream.Position++;

            buf = string.Empty.ToPaddedByteArray(D14EmvMerchCatCodeSize * 5);

            reqStream.Write(buf, 0, buf.Length);

            reqStream.Position++;

            buf = string.Empty.ToPaddedByteArray(D14EmvMerchCatCodeSize * 5);

            reqStream.Write(buf, 0, buf.Length);

            reqStream.Position++;
        }

        /// <summary>
        /// Sends one D19 record for each RID that has its own contactless configuration, in RID
        /// order. The per-RID limits, TACs and TTQ come from that configuration, and the
        /// capabilities come from the top-level contactless configuration.
        /// </summary>
        private async Task UpdateEmvtTableAsync(EmvConfiguration emvConfiguration,
            CountryCode countryCode, CurrencyCodeDto currencyCode, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating EMVT table", requestGuid);

            // recordNumber counts only contactless RIDs, while ridIndex counts all of them.
            // Example: RIDs [A without contactless, B, C] give records 000 and 001 with RID
            // indexes 01 and 02.
            var recordNumber = 0;
            int ridIndex = 0;

            while (ridIndex < emvConfiguration.RidConfigurations.Length)
            {
                if (emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration != null)
                {
                    var packet = default(byte[]);

                    using (var ms = new MemoryStream())
                    {
                        var buf = Encoding.ASCII.GetBytes(D19Command);

                        ms.Write(buf, 0, buf.Length);

                        ms.Position += DxxLengthCount;

                        buf = Encoding.ASCII.GetBytes(recordNumber.ToString("D3"));
                        recordNumber++;
                        ms.Write(buf, 0, buf.Length);

                        // The kernel enum name in upper case is the group name, e.g. TxpzMcd gives
                        // "TXPZMCD", padded to 20.
                        buf = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.Kernel.ToString().ToUpper().ToPaddedByteArray(D19GroupNameSize);

                        ms.Write(buf, 0, buf.Length);

                        // Amounts in hundredths, formatted with at least three digits and padded
                        // to 12, e.g. 0.50 gives "050" and 100.00 gives "10000".
                        buf = ((int)(emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalFloorLimit * 100)).ToString("D3").ToPaddedByteArray(D19AmountSize);

                        ms.Write(buf, 0, buf.Length);

                        buf = ((int)(emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.CvmRequiredLimit * 100)).ToString("D3").ToPaddedByteArray(D19AmountSize);

                        ms.Write(buf, 0, buf.Length);

                        buf = ((int)(emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.MaximumTransactionAmount * 100)).ToString("D3").ToPaddedByteArray(D19AmountSize);

                        ms.Write(buf, 0, buf.Length);

                        buf = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalActionCodeDefault.ToPaddedByteArray(D19EmvTacSize);

                        ms.Write(buf, 0, buf.Length);

                        buf = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalActionCodeDenial.ToPaddedByteArray(D19EmvTacSize);

                        ms.Write(buf, 0, buf.Length);

                        buf = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalActionCodeOnline.ToPaddedByteArray(D19EmvTacSize);

                        ms.Write(buf, 0, buf.Length);

                        buf = emvConfiguration.RidConfigurations[ridIndex].ContactlessConfiguration.TerminalTransactionQualifiers.ToPaddedByteArray(D19TtqSize);

                        ms.Write(buf, 0, buf.Length);

                        // The RID's index in the full list links this record back to the EST and
                        // MVT records of the same RID.
                        buf = Encoding.ASCII.GetBytes(ridIndex.ToString("D2"));

                        ms.Write(buf, 0, buf.Length);

                        // The top-level contactless configuration is non-null here because
                        // ConfigureContactlessEmvAsync returns early when it is null.
                        buf = emvConfiguration.ContactlessConfiguration.TerminalCapability.ToPaddedByteArray(D19EmvTermCapabilitiesSize);

                        ms.Write(buf, 0, buf.Length);

                        buf = emvConfiguration.ContactlessConfiguration.AdditionalTerminalCapability.ToPaddedByteArray(D19EmvAddTermCapabilitiesSize);

                        ms.Write(buf, 0, buf.Length);

                        // Three digits here, where D14 uses four for the same country code.
                        buf = ((int)countryCode).ToString("D3").ToPaddedByteArray(D19EmvCountryCodeSize);

                        ms.Write(buf, 0, buf.Length);

                        buf = ((int)currencyCode).ToString("D3").ToPaddedByteArray(D19EmvCurrencyCodeSize);

                        ms.Write(buf, 0, buf.Length);

                        var l = (ushort)(ms.Position - (D19Command.Length + DxxLengthCount));

                        buf = l.GetBytes();

                        ms.Position = D19Command.Length;

                        ms.Write(buf, 0, buf.Length);

                        packet = ms.ToArray();
                    }

                    var d19Response = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

                    if (d19Response == null)
                    {
                        throw new PinPadException(PinPadErrorCode.Error,
                            $"VerifoneXPI D19 response is null");
                    }

                    if (d19Response.Length < D19MinimumResponseLength)
                    {
                        throw new PinPadException(PinPadErrorCode.OpsFault,
                            $"VerifoneXPI D19 response len={d19Response.Length}");
                    }

                    var r = d19Response.ToAsciiString();

                    if (!r.StartsWith(D19Command))
                    {
                        throw new PinPadException(PinPadErrorCode.Error,
                            $"VerifoneXPI D19 response type={r.Substring(0, D19Command.Length)}");
                    }

                    if (r.Substring(D19Command.Length, D19Success.Length) != D19Success)
                    {
                        throw new PinPadException(PinPadErrorCode.Error,
                            $"VerifoneXPI D19 error response e={r.Substring(D19Command.Length, D19Success.Length)}");
                    }
                }

                // The pause runs for every RID, including ones skipped because they have no
                // contactless configuration.
                await Task.Delay(MsDelayBetweenInitializationCommands);

                ridIndex++;
            }
        }

        /// <summary>
        /// Sends one D17 record per AID of each contactless RID. After each successful D17 it may
        /// send a D21 for that AID, and for the first TxpzMcd AID only, one D23. RIDs without
        /// contactless configuration are skipped entirely, and their AIDs get no record.
        /// </summary>
        private async Task UpdateEestTableAsync(EmvConfiguration emvConfiguration, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating EEST table", requestGuid);

            // recordNumber runs across all contactless AIDs, emvtRecordNumber advances once per
            // contactless RID, d21RecordNumber counts D21 packets, and isD23Executed keeps D23 to
            // a single send.
            var recordNumber = 0;
            var emvtRecordNumber = 0;
            var d21RecordNumber = 0;
            var isD23Executed = false;

            foreach (var ridConfiguration in emvConfiguration.RidConfigurations)
            {
                if (ridConfiguration.ContactlessConfiguration != null)
                {
                    foreach (var aidConfiguration in ridConfiguration.AidConfigurations)
                    {
                        var packet = default(byte[]);

                        using (var ms = new MemoryStream())
                        {
                            var buf = Encoding.ASCII.GetBytes(D17Command);

                            ms.Write(buf, 0, buf.Length);

                            ms.Position += DxxLengthCount;

                            buf = Encoding.ASCII.GetBytes(recordNumber.ToString("D3"));

                            ms.Write(buf, 0, buf.Length);

                            buf = (ridConfiguration.Rid + aidConfiguration.Pix).ToPaddedByteArray(D17SupportedAidSize);

                            ms.Write(buf, 0, buf.Length);

                            // Counts contactless RIDs in the same order as UpdateEmvtTableAsync,
                            // so it matches the D19 record number of this AID's RID.
                            buf = Encoding.ASCII.GetBytes(emvtRecordNumber.ToString("D2"));

                            ms.Write(buf, 0, buf.Length);

                            // Fixed two-character field sent for every AID.
                            buf = Encoding.ASCII.GetBytes("16");

                            ms.Write(buf, 0, buf.Length);

                            string s;

                            // Maps the kernel to a two-character code, reusing the values of the
                            // D16 table constants for two groups. An unlisted kernel throws here,
                            // after the earlier AIDs have already been written.
                            switch (ridConfiguration.ContactlessConfiguration.Kernel)
                            {
                                case EmvContactlessKernel.TxpzVis:
                                case EmvContactlessKernel.TxpzDiscover:
                                    s = D16MvtTable;
                                    break;

                                case EmvContactlessKernel.TxpzAmex:
                                case EmvContactlessKernel.TxpzInterac:
                                    s = "13";
                                    break;

                                case EmvContactlessKernel.TxpzUnknown1:
                                    s = "21";
                                    break;

                                case EmvContactlessKernel.TxpzUnknown2:
                                    s = "14";
                                    break;

                                case EmvContactlessKernel.TxpzMcd:
                                case EmvContactlessKernel.TxpzJcb:
                                    s = D16EstTable;
                                    break;

                                case EmvContactlessKernel.TxpzUpi:
                                case EmvContactlessKernel.TxpzFpt:
                                    s = "06";
                                    break;

                                default:
                                    throw new PinPadException(PinPadErrorCode.Error,
                                        $"VerifoneXPI D17 invalid kernel k={ridConfiguration.ContactlessConfiguration.Kernel}");
                            }

                            buf = Encoding.ASCII.GetBytes(s);

                            ms.Write(buf, 0, buf.Length);

                            // Each boolean goes out as a single ASCII "1" or "0".
                            buf = Encoding.ASCII.GetBytes(ridConfiguration.ApplicationSelectionIndicator
                                ? "1"
                                : "0");

                            ms.Write(buf, 0, buf.Length);

                            buf = Encoding.ASCII.GetBytes(ridConfiguration.ApplicationSelectionPrompt
                                ? "1"
                                : "0");

                            ms.Write(buf, 0, buf.Length);

                            buf = Encoding.ASCII.GetBytes("1");

                            ms.Write(buf, 0, buf.Length);

                            string x;

                            // Second kernel mapping, to three characters. TxpzFpt passes the first
                            // switch but has no case here, so it falls to the default and sends
                            // "000"; kernels missing from the first switch threw already.
                            switch (ridConfiguration.ContactlessConfiguration.Kernel)
                            {
                                case EmvContactlessKernel.TxpzVis:
                                case EmvContactlessKernel.TxpzDiscover:
                                    x = "194";
                                    break;

                                case EmvContactlessKernel.TxpzAmex:
                                    x = "128";
                                    break;

                                case EmvContactlessKernel.TxpzUnknown1:
                                    x = "128";
                                    break;

                                case EmvContactlessKernel.TxpzMcd:
                                    x = "193";
                                    break;

                                case EmvContactlessKernel.TxpzJcb:
                                    x = "080";
                                    break;

                                case EmvContactlessKernel.TxpzUpi:
                                    x = "192";
                                    break;

                                case EmvContactlessKernel.TxpzInterac:
                                    x = "164";
                                    break;

                                case EmvContactlessKernel.TxpzUnknown2:
                                    x = "224";
                                    break;

                                default:
                                    x = "000";
                                    break;
                            }

                            buf = Encoding.ASCII.GetBytes(x);

                            ms.Write(buf, 0, buf.Length);

                            // The payload length excludes "D17" and the two length bytes.
                            var l = (ushort)(ms.Position -
                                             (D17Command.Length + DxxLengthCount));

                            buf = l.GetBytes();

                            ms.Position = D17Command.Length;

                            ms.Write(buf, 0, buf.Length);

                            packet = ms.ToArray();
                        }

                        var d17Response = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

                        if (d17Response == null)
                        {
                            throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D17 response is null");
                        }

                        if (d17Response.Length < D17MinimumResponseLength)
                        {
                            throw new PinPadException(PinPadErrorCode.OpsFault,
                                $"VerifoneXPI D17 response len={d17Response.Length}");
                        }

                        var r = d17Response.ToAsciiString();

                        if (!r.StartsWith(D17Command))
                        {
                            throw new PinPadException(PinPadErrorCode.Error,
                                $"VerifoneXPI D17 response type={r.Substring(0, D17Command.Length)}");
                        }

                        if (r.Substring(D17Command.Length, D17Success.Length) != D17Success)
                        {
                            throw new PinPadException(PinPadErrorCode.Error,
                                $"VerifoneXPI D17 error response e={r.Substring(D17Command.Length, D17Success.Length)}");
                        }

                        // D21 is sent only for TxpzMcd or TxpzJcb AIDs that carry the extra
                        // contactless settings. It receives the current EEST record number before
                        // recordNumber is incremented below.
                        if (aidConfiguration.payPassContactlessConfiguration != null &&
                            (ridConfiguration.ContactlessConfiguration.Kernel == EmvContactlessKernel.TxpzMcd ||
                            ridConfiguration.ContactlessConfiguration.Kernel == EmvContactlessKernel.TxpzJcb))
                        {
                            await UpdateMCATTableAsync(aidConfiguration, d21RecordNumber, recordNumber, requestGuid);
                            d21RecordNumber++;
                        }

                        // Only the first TxpzMcd AID triggers D23, with its EEST record number;
                        // later TxpzMcd AIDs and RIDs reuse the flag and skip it.
                        if (!isD23Executed && ridConfiguration.ContactlessConfiguration.Kernel == EmvContactlessKernel.TxpzMcd)
                        {
                            await UpdateMCRTTableAsync(ridConfiguration, recordNumber, requestGuid);
                            isD23Executed = true;
                        }

                        // Incremented last, so D21 and D23 above see this AID's record number.
                        // Example: a TxpzVis RID with 2 AIDs and then a TxpzMcd RID with 2 such
                        // AIDs give D17 records 000–003, D21 records 000 and 001 tied to EEST 002
                        // and 003, and one D23 with 02.
                        recordNumber++;
                    }

                    emvtRecordNumber++;
                    await Task.Delay(MsDelayBetweenInitializationCommands);
                }
            }
        }

        /// <summary>
        /// The parameter named recordNumber receives the running D21 count, and
        /// masterCardEESTRecordNumber receives the EEST record the entry belongs to.
        /// </summary>
        private async Task UpdateMCATTableAsync(EmvAidConfiguration aidConfiguration,
            int recordNumber, int masterCardEESTRecordNumber, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating MCAT table", requestGuid);

            var packet = default(byte[]);

            using (var ms = new MemoryStream())
            {
                var buf = Encoding.ASCII.GetBytes(D21Command);

                ms.Write(buf, 0, buf.Length);

                ms.Position += DxxLengthCount;

                buf = Encoding.ASCII.GetBytes(recordNumber.ToString("D3"));
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(masterCardEESTRecordNumber.ToString("D2"));
                ms.Write(buf, 0, buf.Length);

                // These values are written as raw ASCII with no padding, so their exact lengths
                // come from the configuration strings.
                buf = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.CardInputCap);
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.SecurityCapability);
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.EMVCVMReqCapabilities);
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.EMVNoCVMReqCapabilities);
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.MagStripeCVMReqCapabilities);
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.MagStripeNoCVMReqCapabilities);
                ms.Write(buf, 0, buf.Length);

                // The default UDOL is padded to the D19 group-name width, 20.
                buf = aidConfiguration.payPassContactlessConfiguration.DefaultUDOL.ToPaddedByteArray(D19GroupNameSize);

                ms.Write(buf, 0, buf.Length);

                // "D" + "12" is the format "D12": hundredths in twelve zero-padded digits, e.g.
                // 50.00 gives "000000005000".
                buf = ((int)(aidConfiguration.payPassContactlessConfiguration.RdrCTLSTransLimitNoOnDeviceCVM * 100)).ToString("D" + D19AmountSize.ToString()).ToPaddedByteArray(D19AmountSize);
                ms.Write(buf, 0, buf.Length);

                buf = ((int)(aidConfiguration.payPassContactlessConfiguration.RdrCTLSTransLimitOnDeviceCVM * 100)).ToString("D" + D19AmountSize.ToString()).ToPaddedByteArray(D19AmountSize);
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.KernelConfig);
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes(aidConfiguration.payPassContactlessConfiguration.ContactCVMConfig);
                ms.Write(buf, 0, buf.Length);

                var l = (ushort)(ms.Position - (D21Command.Length + DxxLengthCount));

                buf = l.GetBytes();

                ms.Position = D21Command.Length;

                ms.Write(buf, 0, buf.Length);

                packet = ms.ToArray();
            }

            var d21Response = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

            if (d21Response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D21 response is null");
            }

            if (d21Response.Length < D21MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.OpsFault,
                    $"VerifoneXPI D21 response len={d21Response.Length}");
            }

            var r = d21Response.ToAsciiString();

            if (!r.StartsWith(D21Command))
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D21 response type={r.Substring(0, D21Command.Length)}");
            }

            if (r.Substring(D21Command.Length, D21Success.Length) != D21Success)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D21 error response e={r.Substring(D21Command.Length, D21Success.Length)}");
            }

            await Task.Delay(MsDelayBetweenInitializationCommands);
        }

        /// <summary>
        /// Sends one fixed D22 packet whose content does not depend on the configuration. Assuming
        /// each padded field has its stated width, the payload is 20 + 2 + 2 + 1 + 1 = 26 bytes,
        /// and that length is back-filled.
        /// </summary>
        private async Task UpdateMCCTTableAsync(Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating MCCT table", requestGuid);

            var packet = default(byte[]);

            using (var ms = new MemoryStream())
            {
                var buf = Encoding.ASCII.GetBytes(D22Command);

                ms.Write(buf, 0, buf.Length);

                ms.Position += DxxLengthCount;

                buf ="".ToPaddedByteArray(D19GroupNameSize);
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes((0).ToString("D2"));
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes((0).ToString("D2"));
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes((0).ToString("D1"));
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes((0).ToString("D1"));
                ms.Write(buf, 0, buf.Length);


                var l = (ushort)(ms.Position - (D22Command.Length + DxxLengthCount));

                buf = l.GetBytes();

                ms.Position = D22Command.Length;

                ms.Write(buf, 0, buf.Length);

                packet = ms.ToArray();
            }

            var d22Response = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

            if (d22Response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D22 response is null");
            }

            if (d22Response.Length < D22MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D22 response len={d22Response.Length}");
            }

            var r = d22Response.ToAsciiString();

            if (!r.StartsWith(D22Command))
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D22 response type={r.Substring(0, D22Command.Length)}");
            }

            if (r.Substring(D22Command.Length, D22Success.Length) != D22Success)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D22 error response e={r.Substring(D22Command.Length, D22Success.Length)}");
            }

            await Task.Delay(MsDelayBetweenInitializationCommands);
        }


        /// <summary>
        /// Sends one D23 record for the RID of the first TxpzMcd AID. It uses the RID's contactless
        /// limits and TACs plus fixed literal fields, and recordNumber is the EEST record of that
        /// AID in two digits.
        /// </summary>
        private async Task UpdateMCRTTableAsync(EmvRidConfiguration ridConfiguration, int recordNumber, Guid requestGuid)
        {
            Log.Debug("VerifoneXPI updating MCRT table", requestGuid);

            var packet = default(byte[]);

            using (var ms = new MemoryStream())
            {
                var buf = Encoding.ASCII.GetBytes(D23Command);

                ms.Write(buf, 0, buf.Length);

                ms.Position += DxxLengthCount;

                buf = Encoding.ASCII.GetBytes(recordNumber.ToString("D2"));
                ms.Write(buf, 0, buf.Length);

                // The string value "D12" of D12Command serves as a .NET numeric format here:
                // twelve zero-padded digits, e.g. 30.00 gives 3000 and then "000000003000".
                buf = ((int)(ridConfiguration.ContactlessConfiguration.CvmRequiredLimit * 100)).ToString(D12Command).ToPaddedByteArray(D19AmountSize);

                ms.Write(buf, 0, buf.Length);

                buf = ((int)(ridConfiguration.ContactlessConfiguration.MaximumTransactionAmount * 100)).ToString(D12Command).ToPaddedByteArray(D19AmountSize);

                ms.Write(buf, 0, buf.Length);


                // Fixed literal fields, sent unchanged every time.
                buf = Encoding.ASCII.GetBytes("000008");
                ms.Write(buf, 0, buf.Length);


                // The TACs are written as raw ASCII with no padding, unlike the fixed-width TAC
                // fields in D14 and D19.
                buf = Encoding.ASCII.GetBytes(ridConfiguration.ContactlessConfiguration.TerminalActionCodeDefault);
                ms.Write(buf, 0, buf.Length);
                buf = Encoding.ASCII.GetBytes(ridConfiguration.ContactlessConfiguration.TerminalActionCodeDenial);
                ms.Write(buf, 0, buf.Length);
                buf = Encoding.ASCII.GetBytes(ridConfiguration.ContactlessConfiguration.TerminalActionCodeOnline);
                ms.Write(buf, 0, buf.Length);



                buf = Encoding.ASCII.GetBytes("00");
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes("60");
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes("08");
                ms.Write(buf, 0, buf.Length);

                // A long literal formatted with "D12" gives twelve nines, exactly filling the
                // field.
                buf = Encoding.ASCII.GetBytes((999999999999).ToString(D12Command));
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes((999999999999).ToString(D12Command));
                ms.Write(buf, 0, buf.Length);

                buf = Encoding.ASCII.GetBytes("00");
                ms.Write(buf, 0, buf.Length);



                // The payload length excludes "D23" and the two length bytes.
                var l = (ushort)(ms.Position - (D23Command.Length + DxxLengthCount));

                buf = l.GetBytes();

                ms.Position = D23Command.Length;

                ms.Write(buf, 0, buf.Length);

                packet = ms.ToArray();
            }

            var d23Response = await Transport.WriteReadPacketAsync(packet, NonUserInputTimeout);

            if (d23Response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D23 response is null");
            }

            if (d23Response.Length < D23MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D23 response len={d23Response.Length}");
            }

            var r = d23Response.ToAsciiString();

            if (!r.StartsWith(D23Command))
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D23 response type={r.Substring(0, D23Command.Length)}");
            }

            if (r.Substring(D23Command.Length, D23Success.Length) != D23Success)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneXPI D23 error response e={r.Substring(D23Command.Length, D23Success.Length)}");
            }

            await Task.Delay(MsDelayBetweenInitializationCommands);
        }
        /// <summary>
        /// Sends the bare string "D18" with the user-input timeout and requires "D18" followed by
        /// "00".
        /// </summary>
        private async Task ConfigureInitializeContactlessReaderAsync(Guid requestGuid)
        {
            Log.Debug("VerifoneXPI initializing contactless reader", requestGuid);

            const string d18Command = "D18";
            const string d18Success = "00";
            // The validator accepts 4 bytes, but the "00" test after the command needs two more
            // characters, so a 4-character reply such as "D180" is still rejected.
            const int d18MinimumResponseLength = 4;

            var d18Response = await WriteReadPacketStringWithChecksAsync(d18Command, UserInputTimeout,
                d18MinimumResponseLength);

            if (!d18Response.StartsWith(d18Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D18 invalid response r={d18Response.Substring(0, 2)}");
            }

            if (!d18Response.Substring(d18Command.Length).StartsWith(d18Success))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI D18 error response r={d18Response.Substring(2, 2)}");
            }

            await Task.Delay(MsDelayBetweenInitializationCommands);
        }

        /// <summary>
        /// Not called by ConfigEmvAsync; it runs as its own step through the request handler. It
        /// throws a PinPadException with the handler's error message on failure, and otherwise
        /// returns true after a one-second settle that unit tests skip.
        /// </summary>
        public async Task<bool> ConfigureEmvOptionalFlagsAsync(ConfigurationEvent configurationBeginningEventArgs,
            Guid requestGuid)
        {
            Log.Debug("VerifoneXPI configuring EMV optional flags", requestGuid);

            if (Display != null)
            {
                await Display.DisplayTextAsync(
                    $"CONFIGURING{PinPadTransport.StringUs}OPTIONAL FLAGS{PinPadTransport.StringUs}{PinPadTransport.StringUs}PLEASE WAIT...", -1, requestGuid);
            }

            var request = GetConfigureEMVRequest(configurationBeginningEventArgs);
            var result = await this.requestHandler.SendRequestAsync(request, UserInputTimeout);
            if (!result.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, result.ErrorMessage);
            }

            // UnitTest skips the one-second wait so tests run without the delay.
            if (!configurationBeginningEventArgs.UnitTest)
            {
                await Task.Delay(1000);
            }

            return true;
        }
        /// <summary>
        /// Contactless mode resolves as: EmvContactlessEnabled gives Emv whatever the MSD flag
        /// says; otherwise ContactlessMsd with a contactless configuration gives Msd; anything else
        /// gives None. Visa debit defaults to false when EmvConfiguration is null. The custom AID
        /// flag is set whenever IsDisplayCustomAidScreen has a value, true or false.
        /// </summary>
        protected virtual IRequestHasResponse<OptionalFlagsResponse> GetConfigureEMVRequest(ConfigurationEvent configurationBeginningEventArgs)
        {
            var request = new OptionalFlagsRequest
            {
                IsVisaDebitEnabled = configurationBeginningEventArgs.EmvConfiguration != null ? configurationBeginningEventArgs.EmvConfiguration.CanadaVisaDebitAllowed : false,
                ContactlessMode = configurationBeginningEventArgs.ContactlessMsd && configurationBeginningEventArgs.EmvConfiguration?.ContactlessConfiguration != null
                    ? OptionalFlagsRequest.CtlsMode.Msd
                    : OptionalFlagsRequest.CtlsMode.None
            };

            if (configurationBeginningEventArgs.EmvContactlessEnabled)
            {
                request.ContactlessMode = OptionalFlagsRequest.CtlsMode.Emv;
            }

            if (configurationBeginningEventArgs.IsDisplayCustomAidScreen.HasValue)
            {
                request.USDDebitEmvAidFlags = OptionalFlagsRequest.MxUSDDebitEMVAidFlags.ConfigureUsingCommand;
            }

            return request;
        }


        /// <summary>
        /// Returns 2, serialized by GetBytes(false), when the RID's ApplicationSelectionIndicator
        /// is set and the AID has a PIX, and 1 otherwise. Blank D13 slots have an empty PIX, so
        /// they always get 1. Subclasses may override it, but the returned byte count shifts the
        /// D13 layout.
        /// </summary>
        protected virtual byte[] GetAllowPartialNameBytes(EmvRidConfiguration emvRidConfiguration, EmvAidConfiguration emvAidConfiguration)
        {
            var allowPartialNameBytes = (
                emvRidConfiguration.ApplicationSelectionIndicator &&
                !string.IsNullOrEmpty(emvAidConfiguration.Pix) ?
                    2 :
                    1).GetBytes(false);

            return allowPartialNameBytes;
        }

        /// <summary>
        /// Same send and length check as WriteReadPacketWithChecksAsync, with the reply decoded to
        /// an ASCII string so callers can use StartsWith and Substring.
        /// </summary>
        protected async Task<string> WriteReadPacketStringWithChecksAsync(string packet, int readTimeout,
            int minLength)
        {
            var response = await WriteReadPacketWithChecksAsync(packet, readTimeout, minLength);

            var result = response.ToAsciiString();

            return result;
        }

        // This is a common method used by many inherited classes to send the Verifone packets and make sure that they 
        // are at least the minLength for the appropriate response.
        protected async Task<byte[]> WriteReadPacketWithChecksAsync(string packet,
            int readTimeout,
            int? minLength = null)
        {
            // The reply goes back unchanged; only PacketValidator checks it, so callers still test
            // the echo and the result code themselves.
            var response = await Transport.WriteReadPacketAsync(packet, readTimeout);

            PacketValidator.ValidateResponseLength(response, packet, minLength);

            return response;
        }
    }
}
