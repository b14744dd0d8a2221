/*
 * Downloads a file to an Ingenico pin pad as a series of 62. packets, then performs the follow-up
 * the file type needs. The caller's stream is read byte by byte into segments of up to
 * GetFileWriteBlockSize bytes, with control bytes and 0xFF escaped. Each segment is written
 * without waiting for a reply, and only after the final segment is a single 62. reply read and
 * checked. On success, optional configuration variables are written through IPinPadConfiguration
 * and an offline message is sent. The RebootRequired hook then runs, and for .OGZ, .PGZ, .TGZ and
 * .K3Z files the pin pad is rebooted or awaited through IPinPadReboot; with unitTest set, nothing
 * is sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using TriPos.PinPads.Commands;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Ingenico.Messages;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Ingenico
    {
    public class IngenicoPinPadFileDownloader : IPinPadFileDownloader
        {
        #region Constants

        /// <summary>
        /// MUST USE THIS EXTENSION TO UPDATE ISO RBA
        /// AND THIS EXTENSION CONTAINS AN EMBEDDED SORD FILE
        /// AND THE SORD FILE CONTAINS INFORMATION
        /// ABOUT WHAT TO DO WITH THE EMVT# FILE
        /// DURING INITIALIZATION
        /// </summary>
        private const string RbaFileExtension = ".OGZ";

        /// <summary>
        /// We reboot for this file extension.
        /// The pin pad actions typically are:
        /// ".PGZ": unzip to pp32a/aplic
        /// </summary>
        private const string PackageFileExtension = ".PGZ";

        /// <summary>
        /// We reboot for this file extension.
        /// The pin pad actions typically are:
        /// ".TGZ": unzip to pp32a/flash/userfiles
        /// </summary>
        private const string FormsFileExtension = ".TGZ";

        /// <summary>
        /// We reboot for this file extension.
        /// The pin pad actions typically are:
        /// ".K3Z": create .htm file
        /// </summary>
        private const string HtmlFormatFile = ".K3Z";

        #endregion

        #region Fields

        #endregion

        #region ctor

        private readonly IPinPadConfiguration _pinPadConfiguration;

        private readonly IPinPadReboot _pinPadReboot;

        private readonly IFormEntry _formEntry;

        /// <summary>
        /// formEntry may be null; then no download prompt is shown for .OGZ files.
        /// </summary>
        public IngenicoPinPadFileDownloader(IPinPadTransport transport, IPinPadConfiguration pinPadConfiguration, IPinPadReboot pinPadReboot, IFormEntry formEntry = null)
            {
            this.Transport = transport;
            _pinPadConfiguration = pinPadConfiguration;
            _pinPadReboot = pinPadReboot;
            _formEntry = formEntry;
            }

        #endregion

        #region Properties

        /// <summary>
        /// Used for every segment, the final reply, the offline message and the event suppression
        /// during reboot; settable, unlike the other dependencies.
        /// </summary>
        public IPinPadTransport Transport { get; set; }

        #endregion

        #region IPinPadFileDownloader

        private const string Message = "IngenicoRBA";

        public Task FileWriteAsync(string fullFilePath, Stream fileStream, bool unitTest, string useFileNameForDestination = "")
            {
            // new FileInfo only parses the path; the data itself comes from fileStream.
            return FileWriteAsync(new FileInfo(fullFilePath), fileStream, unitTest, useFileNameForDestination);
            }

        public Task FileWriteAsync(FileInfo fileInfo, Stream fileStream, bool unitTest, string useFileNameForDestination = "")
            {
            // FileInfo.Name keeps the extension and Extension includes the leading dot, e.g.
            // "FORMS.TGZ" and ".TGZ", which is the form the extension comparisons below expect.
            return FileWriteAndUpdateVersionVarAsync(
                fileInfo.Name,
                fileInfo.Extension,
                fileStream,
                unitTest,
                useFileNameForDestination,
                null);
            }

        public Task FileWriteAsync(string name, string extension, Stream fileStream, bool unitTest, string useFileNameForDestination = "")
            {
            return FileWriteAndUpdateVersionVarAsync(name, extension, fileStream, unitTest, useFileNameForDestination, null);
            }

        private const int FileWriteBlockMaxSize = 4000; // B

        /// <summary>
        /// Virtual so a derived downloader can use another segment size; the base size is 4000
        /// bytes.
        /// </summary>
        public virtual int GetFileWriteBlockSize()
            {
            return FileWriteBlockMaxSize;
            }

        /// <summary>
        /// Milliseconds waited before writing each segment.
        /// </summary>
        private const int DelayConstant = 150;

        public async Task FileWriteAndUpdateVersionVarAsync(string name, string extension, Stream fileStream, bool unitTest, string useFileNameForDestination = "",
            OrderedDictionary variables = null)
            {
            Log.Trace($"IngenicoRBA or IngenicoUPP downloading file '{name}'");
            // In unit-test mode the method returns after logging, without reading the stream or
            // touching the pin pad.
            if (!unitTest)
                {
                // Only an extension equal to ".OGZ" in this exact case, with a form entry
                // available, shows the "Downloading" prompt on the msg.k3z form before the
                // transfer.
                if (!string.IsNullOrEmpty(extension) && extension == RbaFileExtension && _formEntry != null)
                    {
                    var tmp = new List<UpdateTextItem>
                        {
                            new UpdateTextItem
                                {
                                    Id = "promptline1",
                                    Text = "Downloading " + name,
                                    Type = UpdateTextItem.ControlType.TextField
                                }
                        };
                    await _formEntry.FormEntryAsync("msg.k3z", tmp).ConfigureAwait(false);
                    }
                int FileWriteBlockSize = GetFileWriteBlockSize();
                bool firstSegment = true;
                int segmentNumber = 1;
                // The unpack flag goes into every 62. header: "0" for .OGZ in any letter case, "1"
                // for all other files.
                string unpackFlag = "1";
                if (extension.Equals(RbaFileExtension, StringComparison.CurrentCultureIgnoreCase))
                    {
                    unpackFlag = "0";
                    }
                while (true)
                    {
                    // Each pass builds and sends one segment; the loop ends after the pass that
                    // reaches end of stream.
                    using (var fileSegment = new MemoryStream(FileWriteBlockSize))
                        {
                        int readByte;
                        do
                            {
                            readByte = fileStream.ReadByte();
                            if (readByte >= 0)
                                {
                                byte[] r;
                                // Bytes 0x20 to 0xFE go out unchanged; others become 0xFF plus a
                                // second byte, which is 0xFF for 0xFF and the byte plus 32
                                // otherwise, e.g. 0x0A becomes 0xFF 0x2A and 0x00 becomes 0xFF
                                // 0x20.
                                if (readByte >= 0x20 && readByte <= 254)   // US ASCII codes
                                    {
                                    r = new byte[] { (byte)readByte };
                                    }
                                else
                                    {
                                    r = new byte[] { 0xFF, 0 };
                                    r[1] = (byte)(readByte == 0xFF ? 0xFF : readByte + 32);
                                    }
                                await fileSegment.WriteAsync(r, 0, r.Length).ConfigureAwait(false);
                                }
                            }
                        while (fileSegment.Length < FileWriteBlockSize && readByte >= 0);

                        // A segment stops filling at the block size or at end of stream, and an
                        // escape pair written at 3999 bytes leaves it at 4001. If the stream ends
                        // exactly as a segment fills, readByte is still non-negative, so one more
                        // pass sends a final segment with no data.
                        StringBuilder command = new StringBuilder("62.");
                        // The digit after "62." follows the segment's position: 0 when the first
                        // segment is also the last, 1 for the first of several, 2 for a middle
                        // one, 3 for the last of several.
                        if (firstSegment)
                            {
                            command.Append(readByte < 0 ? "0" : "1");
                            }
                        else
                            {
                            command.Append(readByte < 0 ? "3" : "2");
                            }
                        command.Append("8");
                        // Segment numbers are two digits from 01 to 99 and then wrap, so the 100th
                        // segment is numbered 01 again.
                        command.AppendFormat("{0:D2}", segmentNumber);
                        if (++segmentNumber > 99)
                            {
                            segmentNumber = 1;
                            }
                        command.Append("0000");
                        command.Append(unpackFlag);
                        command.Append("1");
                        // useFileNameForDestination, trimmed, overrides the name sent to the pin
                        // pad; when it is blank the source name is used.
                        var destinationFileName = useFileNameForDestination.Trim();
                        if (destinationFileName.IsNullorWhitespace())
                            {
                            destinationFileName = name;
                            }
                        // Only the first segment carries the name, e.g. a one-segment .PGZ file
                        // gets the header "62.0801000011" followed by the name and FS.
                        if (firstSegment)
                            {
                            command.Append(destinationFileName);
                            command.Append(PinPadTransport.StringFs);
                            firstSegment = false;
                            }
                        var requestText = Encoding.ASCII.GetBytes(command.ToString());

                        // Position equals the segment length here because the segment was only
                        // written sequentially.
                        var request = new MemoryStream((int)(requestText.Length + fileSegment.Position));
                        await request.WriteAsync(requestText, 0, requestText.Length).ConfigureAwait(false);
                        await request.WriteAsync(fileSegment.ToArray(), 0, (int)fileSegment.Position).ConfigureAwait(false);

                        await Task.Delay(DelayConstant).ConfigureAwait(false); // give pin pad a bit more time to process the file segment in the UDP buffer

                        await Transport.WritePacketAsync(request.ToArray()).ConfigureAwait(false); // do not read a response, but get the underlying connection being used

                        // Only the final segment is answered: one reply is read after it, with a
                        // 60000 timeout, or 360000 for .OGZ files.
                        if (readByte < 0)
                            {
                            int responseTimeout = 60000;
                            if (extension.Equals(RbaFileExtension, StringComparison.CurrentCultureIgnoreCase))
                                {
                                // ANPC ARM cert: file download can be much longer for RBA prior to reboot
                                responseTimeout = 360000;
                                }
                            var response = await Transport.ReadPacketAsync(responseTimeout, true).ConfigureAwait(false);
                            // A reply shorter than "62." plus one status byte is rejected; unlike
                            // the 60., 61. and 28. replies, success here is status "0".
                            if (response.Length < "62.".Length + 1)
                                {
                                throw new PinPadException(PinPadErrorCode.InvalidResponse, $"IngenicoRBA{"62."} response len={response.Length}");
                                }
                            var responseType = response.ToAsciiString();


                            if (!responseType.StartsWith("62."))
                                {
                                throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA{"62."} response type={responseType.Substring(0, "62.".Length)}");
                                }

                            var responseError = responseType.Substring("62.".Length, 1);
                            if (responseError != "0")
                                {
                                throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA{"62."} response error s={responseError}");
                                }

                            // Variables, when given, are written only after the pin pad accepts
                            // the file, and the offline message follows; a failure in either step
                            // skips the reboot handling.
                            if (variables?.Count > 0)
                                {
                                await _pinPadConfiguration.SetConfigurationAsync(variables).ConfigureAwait(false);
                                await OfflineAsync().ConfigureAwait(false);
                                }

                            // Runs after the download and any variable writes but before
                            // FileWriteRebootAsync; the base version does nothing.
                            await this.RebootRequired(destinationFileName);

                            await FileWriteRebootAsync(extension, unitTest).ConfigureAwait(false);
                            break;
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// This is a post file upload operation so any additional upload steps can
        /// be processed.
        /// </summary>
        /// <returns></returns>
        protected virtual async Task RebootRequired(string fileName) 
            {
            await Task.FromResult(0);
            }

        private async Task OfflineAsync()
            {
            // note: does nothing with response, so no log
            var offlineMessage = new OfflineMessage(this.Transport);
            await offlineMessage.Send().ConfigureAwait(false);
            }

        /// <summary>
        /// Forwards unitTest to IPinPadReboot; unlike FileWriteRebootAsync, it leaves
        /// SuppressConnectDisconnectEvents unchanged.
        /// </summary>
        public async Task RebootAsync(bool unitTest = false)
            {
            await _pinPadReboot.RebootAsync(true, unitTest).ConfigureAwait(false);
            }

        /// <summary>
        /// .OGZ files: the pin pad reboots by itself, wait for the restart.
        /// .PGZ, .TGZ and .K3Z files: reboot the pin pad.
        /// Any other file: no reboot.
        /// </summary>
        /// <param name="extension"></param>
        /// <param name="unitTest"></param>
        /// <returns></returns>
        private async Task FileWriteRebootAsync(string extension, bool unitTest)
            {
            // The comparisons ignore case, so ".tgz" leads to a reboot too.
            if (!extension.Equals(PackageFileExtension, StringComparison.CurrentCultureIgnoreCase) &&
                !extension.Equals(FormsFileExtension, StringComparison.CurrentCultureIgnoreCase) &&
                !extension.Equals(HtmlFormatFile, StringComparison.CurrentCultureIgnoreCase) && 
                !extension.Equals(RbaFileExtension, StringComparison.CurrentCultureIgnoreCase))
                {
                Log.Debug($"IngenicoRBA or IngenicoUPP will NOT reboot because of '{extension}' file");
                return;
                };

            // Turns on the transport's connect and disconnect event suppression while the pin pad
            // restarts; the finally block sets it back to false even when waiting times out or the
            // reboot throws.
            this.Transport.SuppressConnectDisconnectEvents = true;

            try
                {
                if (extension.Equals(RbaFileExtension, StringComparison.CurrentCultureIgnoreCase))
                    {
                    Log.Info($"IngenicoRBA or IngenicoUPP will reboot automatically because of '.OGZ' file");
                    Log.Trace("IngenicoRBA or IngenicoUPP waiting for restart...");

                    // Wait for reboot and restart
                    await Task.Delay(30000).ConfigureAwait(false);
                    // The fixed 30-second delay comes first, then WaitForRestartAsync; a false
                    // result throws a Timeout PinPadException.
                    var success = await _pinPadReboot.WaitForRestartAsync().ConfigureAwait(false);
                    if (!success)
                        {
                        throw new PinPadException(PinPadErrorCode.Timeout, "Timed out waiting for PIN pad to restart after RBA download");
                        }
                    }
                else
                    {
                    Log.Info($"IngenicoRBA or IngenicoUPP will be rebooted because of '{extension}' file");
                    Log.Trace("IngenicoRBA or IngenicoUPP waiting for restart...");

                    // Files other than .OGZ are rebooted through IPinPadReboot, passing unitTest
                    // through.
                    await _pinPadReboot.RebootAsync(true, unitTest).ConfigureAwait(false);
                    }
                }
            finally
                {
                this.Transport.SuppressConnectDisconnectEvents = false;
                }
            }
        #endregion
        }
    }
