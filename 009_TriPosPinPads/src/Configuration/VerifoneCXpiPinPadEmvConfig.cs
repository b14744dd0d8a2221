/*
 * Keeps the EMV configuration files on VeriFone CXPI pin pads in step with local copies by way of
 * the D50 file command, and falls back to the inherited XPI path on older firmware. ConfigEmvAsync
 * gates on the application version, loads the local files, reads each one back from the device in
 * chunks, and rewrites only the files whose text differs. Writes go out in 512-byte chunks, the
 * last carrying a SHA-1 of the file; if any file changed, EMVCFGDONE is set to "0" and
 * RebootDevice is raised. Requests are hex strings of TLV fields (DFE001 path, DFE002 operation,
 * DFE003 hash, DFE004 chunk length or position, DFE005 total size, DFE006 data), prefixed by "D50"
 * and a two-byte length, and each response's status is checked.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone;
using TriPos.PinPads.VeriFone.Requests.CXPI;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.Shared;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Security;

namespace TriPos.PinPads.Configuration
{
    /// <summary>
    /// Reuses the XPI EMV setup and overrides the RFU padding, the optional-flags request and the
    /// EMV load step for CXPI devices.
    /// </summary>
    public class VerifoneCXpiPinPadEmvConfig : VerifoneXpiPinPadEmvConfig
    {
        private const string D50Command = "D50";
        private const string D50Success = "00";
        private const string D50FileOperationFailed = "01";
        private const string D50InvalidFormat = "02";
        private const string D50FileNotFound = "03";
        private const string D50ChecksumError = "04";
        /// <summary>
        /// A valid D50 response holds at least "D50" plus a two-character status, so 3 + 2 = 5
        /// bytes is the shortest one parsed.
        /// </summary>
        private const int D50MinimumResponseLength = 5;
        /// <summary>
        /// Write chunk size; the data length of a full 512-byte chunk needs the two-byte "82"
        /// length form in the DFE006 field.
        /// </summary>
        private const int D50WriteChunkSize = 512;
        /// <summary>
        /// Compared with the two digits at index 2 of PinPadApplicationVersion, not with the full
        /// version string.
        /// </summary>
        private const int MinimumXpiVersionThatSupportsD50UploadDownloadConfigurationFile = 16; //e.g. minimum version for V/XPI...1.06.00.16 Supports D50U/D5DL
        private const int D50ChunkSizeInBytes = 2048;

        /// <summary>
        /// Tag numbers matching the "DFE004", "DFE005" and "DFE006" hex strings that the read and
        /// write builders write and parse by hand.
        /// </summary>
        protected const EmvTag EmvTagD50SizeOfData = (EmvTag)0xDFE004;
        protected const EmvTag EmvTagD50TotalFileSize = (EmvTag)0xDFE005;
        protected const EmvTag EmvTagD50Data = (EmvTag)0xDFE006;

        public VerifoneCXpiPinPadEmvConfig(IPinPadTransport transport, IPinPadDisplay display,
            IPacketValidator packetValidator, IRequestHandler requestHandler) : base(transport, display,
            packetValidator, requestHandler)
        {
            // Sets the inherited delay between initialization commands to zero for this device
            // type.
            MsDelayBetweenInitializationCommands = 0;
        }

        /// <summary>
        /// Writes three RFU blocks, each made from an empty string padded to 20 bytes with 0x00 per
        /// the arguments, and skips one byte after each block.
        /// </summary>
        protected override void GetStringRFUs(MemoryStream reqStream)
        {
            byte[] rfuBytes = string.Empty.ToPaddedByteArray(20, (byte)0x00);
            reqStream.Write(rfuBytes, 0, rfuBytes.Length);
            // Advancing Position leaves a one-byte gap without writing; a later write past a
            // MemoryStream's end zero-fills that gap, but the last skip only grows the stream if
            // more is written after it.
            reqStream.Position++;

            rfuBytes = string.Empty.ToPaddedByteArray(20, (byte)0x00);
            reqStream.Write(rfuBytes, 0, rfuBytes.Length);
            reqStream.Position++;

            rfuBytes = string.Empty.ToPaddedByteArray(20, (byte)0x00);
            reqStream.Write(rfuBytes, 0, rfuBytes.Length);
            reqStream.Position++;
        }

        /// <summary>
        /// Maps the configuration event onto the optional-flags request that turns card brands'
        /// contactless modes and Canadian Visa Debit on or off.
        /// </summary>
        protected override IRequestHasResponse<OptionalFlagsResponse> GetConfigureEMVRequest(ConfigurationEvent configurationBeginningEventArgs)
        {
            var request = new OptionalFlagsRequest
            {
                IsVisaDebitEnabled = configurationBeginningEventArgs.EmvConfiguration?.CanadaVisaDebitAllowed == true,
                IsContactlessEnabled = (configurationBeginningEventArgs.ContactlessMsd || configurationBeginningEventArgs.EmvContactlessEnabled) && 
                                       configurationBeginningEventArgs.EmvConfiguration?.ContactlessConfiguration != null,
            };

            // With EMV contactless on, ContactlessMsd picks between two EMV-capable modes per
            // brand; Mastercard and Amex get fixed EMV-capable defaults.
            if (configurationBeginningEventArgs.EmvContactlessEnabled)
            {
                request.VisaContactlessMode = configurationBeginningEventArgs.ContactlessMsd
                    ? OptionalFlagsRequest.VisaCtlsMode.qVSDC
                    : OptionalFlagsRequest.VisaCtlsMode.MSDqVSDC;

                // Defaults for options where we haven't specified access
                request.MastercardMChipContactlessMode = OptionalFlagsRequest.MasterCardMChipCtlsMode.MSDEMV;
                request.AmexContactlessMode = OptionalFlagsRequest.AmexCtlsMode.EMV;
                request.DPASContactlessMode = configurationBeginningEventArgs.ContactlessMsd
                    ? OptionalFlagsRequest.DPASCtlsMode.EMV
                    : OptionalFlagsRequest.DPASCtlsMode.MSDEMV;// Contactless ON (MSD or EMV)                                                                            
            }
            else if (!configurationBeginningEventArgs.EmvContactlessEnabled)
            {
                // EMV contactless is off in this branch, so each brand is either MSD-only, when
                // ContactlessMsd is set, or Off; for example ContactlessMsd false turns Discover,
                // Visa, Amex and Mastercard contactless all Off.
                request.DPASContactlessMode = configurationBeginningEventArgs.ContactlessMsd
                ? OptionalFlagsRequest.DPASCtlsMode.MSD
                : OptionalFlagsRequest.DPASCtlsMode.Off; // Contactless OFF

                request.VisaContactlessMode = configurationBeginningEventArgs.ContactlessMsd
                    ? OptionalFlagsRequest.VisaCtlsMode.MSD
                    : OptionalFlagsRequest.VisaCtlsMode.Off;

                request.AmexContactlessMode = configurationBeginningEventArgs.ContactlessMsd
                    ? OptionalFlagsRequest.AmexCtlsMode.MSD
                    : OptionalFlagsRequest.AmexCtlsMode.Off;

                request.MastercardMChipContactlessMode = configurationBeginningEventArgs.ContactlessMsd
                    ? OptionalFlagsRequest.MasterCardMChipCtlsMode.MSD
                    : OptionalFlagsRequest.MasterCardMChipCtlsMode.Off;
            }

            return request;
        }

        /// <summary>
        /// Does nothing when EMV is disabled; the contract argument is only passed on to the base
        /// implementation.
        /// </summary>
        public override async Task ConfigEmvAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid, IPinPadEmvContract contract = null)
        {
            if (configurationBeginningEventArgs.EmvEnabled)
            {
                if (configurationBeginningEventArgs.EmvConfiguration == null)
                {
                    // An enabled EMV setup with no parsed configuration is a hard stop, raised
                    // before any device command is sent.
                    throw new MissingConfigurationException("EMV is enabled but triPOS.EMV.config is empty. Either disable EMV or provide a valid triPOS.EMV.config file.");
                }

                // Only VeriFone CXPI versions that 
                // are at least minimumXpiVersionThatSupportsD50UploadDownloadConfigurationFile may use them
                if (XpiVersionSupportsD50UploadDownloadConfigFileCommand(configurationBeginningEventArgs))
                {
                    VeriFoneCXpiPinPadAutomaticFileUpdate automaticFileUpdate = new VeriFoneCXpiPinPadAutomaticFileUpdate();
                    // Despite its name this call returns the dictionary directly, keyed by device
                    // file path with the file's local text as value.
                    IDictionary<string, string> localConfigurationList = automaticFileUpdate.LoadEmvConfigFileAsync(configurationBeginningEventArgs);

                    // Only files whose device copy differs are kept, so the write below sends
                    // nothing when every file already matches.
                    IDictionary<string, string> changedConfigurationList = GetChangedEmvFilesAsync(configurationBeginningEventArgs, localConfigurationList, requestGuid);
                    await ConfigureLoadEmvFilesAsync(configurationBeginningEventArgs, changedConfigurationList, requestGuid);
                    // The flag and reboot request happen only after at least one file was
                    // rewritten; an unchanged device is left as it is.
                    if (changedConfigurationList.Count > 0)
                    {
                        await SetConfigurationAsync("EMVCFGDONE", "0");
                        RebootDevice = true;
                    }
                }
                else
                {
                    await base.ConfigEmvAsync(configurationBeginningEventArgs, requestGuid, contract);
                }
            }
        }

        /// <summary>
        /// Reads the two characters at index 2 of the version string as a number; for example a
        /// version starting "0117" gives 17, which meets the minimum of 16.
        /// </summary>
        private static bool XpiVersionSupportsD50UploadDownloadConfigFileCommand(ConfigurationEvent configurationBeginningEventArgs)
        {
            int minorRevision = 0;
            if (configurationBeginningEventArgs.PinPadApplicationVersion?.Length >= 4)
            {
                // A null or shorter string, or digits that fail to parse, leave minorRevision at
                // 0, which sends configuration down the base XPI path.
                int.TryParse(configurationBeginningEventArgs.PinPadApplicationVersion.Substring(2, 2), out minorRevision);
            }

            return minorRevision >= MinimumXpiVersionThatSupportsD50UploadDownloadConfigurationFile;
        }

        private async Task ConfigureLoadEmvFilesAsync(ConfigurationEvent configurationBeginningEventArgs, IDictionary<string, string> iniFilesList, Guid requestGuid)
        {
            Log.Debug("VerifoneCXPI Load EMV Config Files w/ D50", requestGuid);
            await LoadEmvConfigFilesAsync(requestGuid, iniFilesList);
        }

        private async Task<string> ConfigureReadEmvFilesAsync(ConfigurationEvent configurationBeginningEventArgs, string iniFilePath, Guid requestGuid)
        {
            Log.Debug("VerifoneCXPI Load EMV Config Files w/ D50", requestGuid);
            string localIniFileContents = await ReadConfigFilesAsync(iniFilePath, requestGuid);
            return localIniFileContents;
        }

        /// <summary>
        /// Reads each file from the device one after another and compares it with the local text by
        /// exact, case-sensitive string equality.
        /// </summary>
        private IDictionary<string, string> GetChangedEmvFilesAsync(ConfigurationEvent configurationBeginningEventArgs, IDictionary<string, string> iniFilesList,
            Guid requestGuid)
        {
            IDictionary<string, string> changedConfigList = new Dictionary<string, string>();

            foreach(KeyValuePair<string, string> localIniFile in iniFilesList)
            {
                // Blocks on the asynchronous read with .Result, so a read failure surfaces wrapped
                // in an AggregateException and stops the whole comparison.
                string deviceIniFileContents = ConfigureReadEmvFilesAsync(configurationBeginningEventArgs, localIniFile.Key, requestGuid).Result;

                if(deviceIniFileContents != localIniFile.Value)
                {
                    changedConfigList.Add(localIniFile);
                }
            }

            return changedConfigList;
        }

        /// <summary>
        /// Sends the text "D50" followed by "00" and applies the same response checks as
        /// ExecuteReadWriteConfigFileCommand, except that it does not log the specific error codes.
        /// </summary>
        private async Task LoadEmvFilesAsync(Guid requestGuid)
        {
            StringBuilder reqStream = new StringBuilder(D50Command);
            reqStream.Append(D50Success);

            byte[] response = await Transport.WriteReadPacketAsync(reqStream.ToString(), NonUserInputTimeout);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneCXPI D50 response is null");
            }
            if (response.Length < D50MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneCXPI D50 response len={response.Length}");
            }
            string result = response.ToAsciiString();
            if (!result.StartsWith(D50Command))
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneCXPI D50 response type={result.Substring(0, D50Command.Length)}");
            }
            string statusCode = result.Substring(D50Command.Length, D50Success.Length);
            if (statusCode != D50Success)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneCXPI D50 error response e={statusCode}");
            }

        }

        /// <summary>
        /// Shows each file name on the pin pad without its "flash/" prefix, then sends that file's
        /// D50 write commands in order, chunk by chunk.
        /// </summary>
        private async Task LoadEmvConfigFilesAsync(Guid requestGuid, IDictionary<string, string> iniFilesList)
        {
            foreach (KeyValuePair<string, string> iniFile in iniFilesList)
            {
                await Display.DisplayTextAsync($"Loading File {iniFile.Key.Replace("flash/","")}", requestGuid: requestGuid);
                Log.Debug($"VerifoneCXPI Generate List of D50 Write Commands To Write {iniFile.Key}", requestGuid);

                // The total size counts the text as ASCII bytes; GetWriteConfigFileCommand splits
                // the chunks and sets DFE005 from this number.
                int totalFileSize = System.Text.Encoding.ASCII.GetByteCount(iniFile.Value);
                IList<StringBuilder> request = GetWriteConfigFileCommand(iniFile.Key, iniFile.Value, totalFileSize);
                int i = 0;
                foreach (StringBuilder data in request)
                {
                    Log.Debug($"VerifoneCXPI Executing D50 Write Command for {++i} of {request.Count}", requestGuid);
                    byte[] buffer = data.ToString().HexToByteArray();
                    Task<byte[]> task = ExecuteReadWriteConfigFileCommand(buffer);
                    // Task.WhenAny only reports which finished first; if the 15-second delay wins,
                    // the chunk counts as failed and no later chunks or files are sent.
                    Task t = await Task.WhenAny(task, Task.Delay(15000));
                    if (t != task)
                    {
                        throw new Exception(
                            "An Error occured while trying to write EMV Configuration values to device by D50 Command");
                    }
                }
            }
        }

        /// <summary>
        /// Reads a device file by first requesting offset 0, then requesting further offsets until
        /// the sizes reported in DFE004 add up to the total in DFE005.
        /// </summary>
        private async Task<string> ReadConfigFilesAsync(string iniFilePath, Guid requestGuid)
        {
            byte[] buffer = GetReadConfigFileCommand(iniFilePath, 0);
            byte[] info = await ExecuteReadWriteConfigFileCommand(buffer);
            string infoAsHex = info.ToHexString();

            // DFE004 in the reply is the number of content bytes returned in this chunk, and
            // DFE005 is the file's full size.
            string iniFileSizeHex = infoAsHex.GetTagValue("DFE004", 2);
            int iniFileSize = int.Parse(iniFileSizeHex, System.Globalization.NumberStyles.HexNumber);

            string totalIniFileSizeHex = infoAsHex.GetTagValue("DFE005", 2);

            int iniFileContentsStartIndex = infoAsHex.IndexOf("DFE006", StringComparison.Ordinal);
            string iniFileContents =infoAsHex.Substring(iniFileContentsStartIndex + 6);

            bool tagLengthEndsAfterSingleByte = iniFileSize > 0xFF;

            // Keeps the low two hex characters of the chunk length, or the low four when it
            // exceeds 0xFF, which are the length bytes that directly precede the data.
            int startIndexOffset = iniFileSizeHex.Length - (tagLengthEndsAfterSingleByte ? 4 : 2);
            string fileSizeHex = iniFileSizeHex.Substring(startIndexOffset, tagLengthEndsAfterSingleByte ? 4 : 2);

            // The data start is found by searching for those length bytes after "DFE006", then
            // skipping them and decoding the rest of the reply from hex to ASCII.
            int fileStartIndex = iniFileContents.IndexOf(fileSizeHex, StringComparison.Ordinal);
            string fileStartingAtBeginning = iniFileContents.Substring(fileStartIndex + fileSizeHex.Length);

            string file = global::TriPos.Shared.Extensions.Extensions.ConvertHexToAscii(fileStartingAtBeginning);

            int totalFileSizeAsInt = int.Parse(totalIniFileSizeHex, System.Globalization.NumberStyles.HexNumber);
            int readPosition = iniFileSize;            

            // Example: a total of 0x300 (768) with a first chunk of 0x200 (512) sets readPosition
            // to 512; the next reply of 0x100 bytes is appended and readPosition reaches 768,
            // ending the loop.
            if (iniFileSize < totalFileSizeAsInt) //We need to read the rest of the file until we have completed get the entire file content
            {
                while (readPosition < totalFileSizeAsInt)
                {
                    buffer = GetReadConfigFileCommand(iniFilePath, readPosition);
                    info = await ExecuteReadWriteConfigFileCommand(buffer);
                    infoAsHex = info.ToHexString();

                    iniFileSizeHex = infoAsHex.GetTagValue("DFE004", 2);
                    iniFileSize = int.Parse(iniFileSizeHex, System.Globalization.NumberStyles.HexNumber);

                    int indexOfDfe006 = infoAsHex.IndexOf("DFE006", StringComparison.Ordinal);

                    // Skips "DFE006" (6 hex characters) plus "82xxxx" (6), "81xx" (4) for a length
                    // from 0x80 to 0xFF, or a single length byte (2).
                    int fileStartsAfter = indexOfDfe006 + 6 + (iniFileSize > 0xFF ? 6 : iniFileSize > 0x7F ? 4 : 2);
                    fileStartingAtBeginning = infoAsHex.Substring(fileStartsAfter);
                    string fileContents = global::TriPos.Shared.Extensions.Extensions.ConvertHexToAscii(fileStartingAtBeginning);

                    file = file + fileContents;
                    readPosition += iniFileSize;
                }
            }

            return file;
        }

        /// <summary>
        /// Sends a prebuilt D50 frame and returns the whole raw reply, including its "D50" and
        /// status header, so callers parse TLV fields from the full reply.
        /// </summary>
        private async Task<byte[]> ExecuteReadWriteConfigFileCommand(byte[] request)
        {
            byte[] response = await Transport.WriteReadPacketAsync(request, -1);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneCXPI D50 response is null");
            }
            if (response.Length < D50MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneCXPI D50 response len={response.Length}");
            }
            string result = response.ToAsciiString();
            if (!result.StartsWith(D50Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneCXPI D50 response type={result.Substring(0, D50Command.Length)}");
            }

            string e = result.Substring(D50Command.Length, D50Success.Length);
            // The known error codes only add a specific log line; the check below throws for any
            // status other than "00", logged or not.
            if ( e== D50FileOperationFailed)
            {
                Log.Error($"VerifoneCXPI D50 error response e={e}, File operation failed");
            }
            if (e == D50InvalidFormat)
            {
                Log.Error($"VerifoneCXPI D50 error response e={e}, Invalid Format");
            }
            if (e == D50FileNotFound)
            {
                Log.Error($"VerifoneCXPI D50 error response e={e}, File not found");
            }
            if (e == D50ChecksumError)
            {
                Log.Error($"VerifoneCXPI D50 error response e={e}, Checksum error");
            }
            if (e != D50Success)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneCXPI D50 error response e={e}");
            }
            return response;
        }

        /// <summary>
        /// This function will return a list of D50 commands that write the file specified in
        /// <paramref name="iniFilePath"/> to the device in 512 byte blocks.
        /// </summary>
        /// <param name="iniFilePath">The path of the file on the device.</param>
        /// <param name="inifileContents">The contents of the file.</param>
        /// <param name="totalFileSize">The total size of the file in bytes.</param>
        public IList<StringBuilder> GetWriteConfigFileCommand(string iniFilePath, string inifileContents, int totalFileSize)
        {
            // The path field is DFE001, a one-byte length and the path's bytes in hex; the "X2"
            // format gives two digits only for paths up to 255 bytes.
            StringBuilder filePathTag = new StringBuilder();
            filePathTag.Append("DFE001");
            byte[] filePath = System.Text.Encoding.Default.GetBytes(iniFilePath);
            string filePathAsHex = BitConverter.ToString(filePath).Replace("-", "");
            string fileNameLengthAsHex = (filePathAsHex.Length / 2).ToString("X2");
            filePathTag.Append(fileNameLengthAsHex);
            filePathTag.Append(filePathAsHex);

            // DFE002 takes the length byte "01" here; its one-byte value is appended per chunk
            // below, so the status constants supply these literal hex pairs rather than status
            // meanings.
            filePathTag.Append("DFE002");
            filePathTag.Append(D50FileOperationFailed);

            // Rounds up to whole chunks; for example 1300 bytes gives 1300 / 512 = 2 plus 1 for
            // the remainder, so 3 commands of 512, 512 and 276 bytes, while an empty file gives
            // none.
            int numberOfD50Commands = totalFileSize / D50WriteChunkSize + (totalFileSize % D50WriteChunkSize > 0 ? 1 : 0);
            IList<StringBuilder> requestCommandsList = new List<StringBuilder>();

            byte[] inifileContentsAsBytes = System.Text.Encoding.Default.GetBytes(inifileContents);
            string totalFileSizeAsHex = global::TriPos.Shared.Extensions.Extensions.IntToHex(totalFileSize,4);
            string sha1HashOfFileInUpperCaseAsHexWithoutAnyDashes;
            using (SHA1CryptoServiceProvider cryptoProvider = new SHA1CryptoServiceProvider())
            {
                // The SHA-1 of the whole file is 20 bytes, which is why the DFE003 field below
                // carries the length "14" (0x14 = 20).
                sha1HashOfFileInUpperCaseAsHexWithoutAnyDashes = BitConverter.ToString(cryptoProvider.ComputeHash(inifileContentsAsBytes)).Replace("-", "");
            }

            for (int i = 0; i < numberOfD50Commands; i++)
            {
                bool isLastCommand = (i == numberOfD50Commands - 1);
                StringBuilder request = new StringBuilder(D50Command.ToHex());
                StringBuilder requestData = new StringBuilder();
                requestData.Append(filePathTag);

                // The operation value is 01 for the first chunk and 02 for every later one;
                // GetReadConfigFileCommand uses 03 for reads.
                requestData.Append(i== 0 ? D50FileOperationFailed : D50InvalidFormat);

                // Only the final chunk carries the DFE003 hash, so the device receives the hash
                // after all of the data has been sent.
                if (isLastCommand)
                {
                    requestData.Append("DFE003");
                    requestData.Append("14");
                    requestData.Append(sha1HashOfFileInUpperCaseAsHexWithoutAnyDashes);
                }

                // DFE004 is followed by the length byte "04" and then this chunk's data length as
                // a four-byte value.
                requestData.Append("DFE004");
                requestData.Append(D50ChecksumError);

                //Command data structure
                int length = 0;
                if (numberOfD50Commands == 1)
                {
                    length = totalFileSize;
                }
                else
                {
                    if (i < (numberOfD50Commands - 1)) // not last command
                    {
                        length = D50WriteChunkSize;
                    }
                    else
                    {
                        // The last of several chunks takes what remains after the full chunks
                        // before it; with 1300 bytes and i = 2 that is 1300 - 1024 = 276.
                        length = (totalFileSize - (D50WriteChunkSize * i));
                    }
                }

                int fileOffset = D50WriteChunkSize * i;
                byte[] data = new byte[length];
                Array.Copy(inifileContentsAsBytes, fileOffset, data, 0, length);
                string dataInHex = BitConverter.ToString(data).Replace("-", "");

                string lengthInHex = global::TriPos.Shared.Extensions.Extensions.IntToHex(data.Length, 4);
                requestData.Append(lengthInHex);
                requestData.Append("DFE005");
                requestData.Append(D50ChecksumError);
                requestData.Append(totalFileSizeAsHex);
                requestData.Append("DFE006");

                // DFE006 uses the "81" length form with the low byte of lengthInHex up to 0xFF,
                // and "82" with the low two bytes above it; the substring offsets assume
                // lengthInHex is eight characters long.
                if (data.Length <= 0xFF)
                {
                    requestData.Append("81");
                    requestData.Append(lengthInHex.Substring(6, 2));
                }
                else
                {
                    requestData.Append("82");
                    requestData.Append(lengthInHex.Substring(4, 4));
                }
                requestData.Append(dataInHex);

                // The frame is "D50" in hex, then the byte count of requestData as two bytes, then
                // the TLV data; LoadEmvConfigFilesAsync turns this hex text into bytes.
                string lengthInString = global::TriPos.Shared.Extensions.Extensions.IntToHex(requestData.Length / 2, 2);
                //command length 2bytes
                request.Append(lengthInString);
                request.Append(requestData);
                requestCommandsList.Add(request);
            }
            return requestCommandsList;
        }

        /// <summary>
        /// Builds a read request for one chunk of a device file, starting at readPosition bytes
        /// into the file.
        /// </summary>
        public byte[] GetReadConfigFileCommand(string verifoneIniFilePathOnDevice, int readPosition)
        {
            byte[] request;

            StringBuilder requestStream = new StringBuilder(global::TriPos.Shared.Extensions.Extensions.ToHex(D50Command));
            StringBuilder requestData = new StringBuilder();
            requestData.Append(global::TriPos.Shared.Extensions.Extensions.GetTLV(verifoneIniFilePathOnDevice, "DFE001"));
            requestData.Append("DFE002");
            requestData.Append(D50FileOperationFailed);
            // The DFE002 length byte is 01 and its value is 03, which marks this frame as a read
            // rather than a write.
            requestData.Append(D50FileNotFound);

            //Position
            requestData.Append("DFE004");
            // This DFE004 carries the length byte "04" and a four-byte read offset, not a chunk
            // length as in the write command.
            requestData.Append(D50ChecksumError);
            string position = global::TriPos.Shared.Extensions.Extensions.IntToHex(readPosition, 4);
            requestData.Append(position);

            // The two-byte length covers only requestData, counted in bytes as half its hex
            // character count.
            string length = global::TriPos.Shared.Extensions.Extensions.IntToHex(requestData.Length / 2, 2);
            //command length 2bytes
            requestStream.Append(length);
            requestStream.Append(requestData);

            request = requestStream.ToString().HexToByteArray();
            return request;
        }
    }
}
