/*
 * Uploads a local file to a VeriFone form-agent pin pad through IRequestHandler. FilePut checks
 * the event's action and that the file exists, then opens the file and passes the stream to
 * FileWriteAsync. FileWriteAsync reads two device settings that choose streaming and per-block
 * responses, sends a StoreFileRequest with the name and length, and rewinds the stream. It then
 * runs one of two block loops, which send blocks until a request reports the last one. The loop
 * then waits for the closing StoreFileResponse, whose reboot flag becomes the result.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.VeriFone.Requests.FormAgent;
using TriPos.PinPads.VeriFone.Responses.FormAgent;

namespace TriPos.PinPads.WriteFile
{
    public class VeriFoneFormAgentFileHelper
    {
        /// <summary>
        /// Used both for the configuration queries, through _verifoneConfiguration, and for the
        /// file transfer.
        /// </summary>
        private readonly IRequestHandler _requestHandler;
        private readonly VeriFoneFormAgentConfiguration _verifoneConfiguration;
        private const string PinPadExceptionPrefix = "VerifoneFA file put '";
        private const string PinPadExceptionSuffix = "' does not exist";
        /// <summary>
        /// Pause in milliseconds after each block that is not the last.
        /// </summary>
        private const int Duration = 100;
        /// <summary>
        /// Passed to WaitForResponseAsync while waiting for the StoreFileResponse after the final
        /// block.
        /// </summary>
        private const int Timeout = 180000;
        /// <summary>
        /// Block counter modulus: the counter wraps from 9999 back to 0.
        /// </summary>
        private const int FileBlockCountCharacters = 10000;
        public VeriFoneFormAgentFileHelper(IRequestHandler requestHandler)
        {
            _requestHandler = requestHandler;
            _verifoneConfiguration = new VeriFoneFormAgentConfiguration(_requestHandler);
        }

        /// <summary>
        /// Any action other than Continue returns without sending anything. The file stream is
        /// disposed after the upload, and the reboot flag from FileWriteAsync is discarded.
        /// </summary>
        public async Task FilePut(FilePutBeginningEventArgs filePutBeginningEventArgs, Guid requestGuid)
        {
            if (filePutBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (!filePutBeginningEventArgs.File.Exists)
                {
                    throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionPrefix + filePutBeginningEventArgs.File.FullName + PinPadExceptionSuffix);
                }

                using (var fileStream = filePutBeginningEventArgs.File.OpenRead())
                {
                    await this.FileWriteAsync(filePutBeginningEventArgs.File.Name, fileStream, filePutBeginningEventArgs.Overwrite, requestGuid).ConfigureAwait(false); 
                }
            }
        }

        public async Task<bool> FileWriteAsync(string fileName, Stream fileStream, bool overwrite, Guid requestGuid)
        {
            // SFLSTREAM equal to "1" turns streaming on. In that case SFLXDAT is not queried and
            // the plain block loop is used.
            var storeFileStreaming = await GetStoreFileStreamingAsync(requestGuid).ConfigureAwait(false);
            var storeFileXdatResponseForEachBlock = false;
            if (!storeFileStreaming)
            {
                storeFileXdatResponseForEachBlock = await this.GetStoreFileXdatResponseForEachBlockAsync(requestGuid).ConfigureAwait(false);
            }
            // Seeking to the end returns the length, so the stream must be seekable; a 2500-byte
            // file gives FileLength 2500. The rewind below is needed, because the position is left
            // at the end.
            var fileSize = fileStream.Seek(0, SeekOrigin.End);
            var storeFileRequest = new StoreFileRequest()
            {
                FileName = fileName,
                FileLength = fileSize,
                OverWrite = overwrite
            };
            var storeFileResponse = await _requestHandler.SendRequestAsync(storeFileRequest).ConfigureAwait(false);
            if (!storeFileResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, storeFileResponse.ErrorMessage);
            }
            fileStream.Seek(0, SeekOrigin.Begin);
            var fileWriteCausedReboot = false;
            if (storeFileXdatResponseForEachBlock)
            {
                fileWriteCausedReboot = await this.FileWriteBlocksWithResponseAsync(fileStream, storeFileStreaming).ConfigureAwait(false);
            }
            else
            {
                fileWriteCausedReboot = await this.FileWriteBlocksAsync(fileStream, storeFileStreaming).ConfigureAwait(false);
            }
            return fileWriteCausedReboot;
        }

        private async Task<bool> GetStoreFileStreamingAsync(Guid requestGuid)
        {
            var storeFileStreamingResult = await _verifoneConfiguration.GetConfigurationAsync("SFLSTREAM",requestGuid).ConfigureAwait(false);
            return storeFileStreamingResult == "1";
        }

        private async Task<bool> GetStoreFileXdatResponseForEachBlockAsync(Guid requestGuid)
        {
            var storeFileXdatResponseForEachBlockResult = await _verifoneConfiguration.GetConfigurationAsync("SFLXDAT", requestGuid).ConfigureAwait(false);
            // Any value other than "0", including null or empty, selects per-block responses.
            return storeFileXdatResponseForEachBlockResult != "0";
        }
        
        /// <summary>
        /// The request carries the stream and reads its own next block. When streaming, WaitForAck
        /// is false. Only the last block waits for the device's final StoreFileResponse; earlier
        /// blocks are followed by a 100 ms delay.
        /// </summary>
        private async Task<bool> FileWriteBlocksAsync(Stream fileStream, bool storeFileStreaming)
        {
            var fileWriteCausedReboot = false;
            var lastBlock = false;
            var fileBlockCount = 0;
            while (!lastBlock)
            {
                var writeDataRequest = new WriteDataBlockRequest()
                {
                    FileStream = fileStream,
                    FileBlockCount = fileBlockCount,
                    WaitForAck = !storeFileStreaming
                };
                var isWrite = await _requestHandler.SendRequestAsync(writeDataRequest).ConfigureAwait(false);
                // A false send result throws without an error message.
                if (!isWrite)
                {
                    throw new PinPadException(PinPadErrorCode.Error);
                }

                lastBlock = writeDataRequest.WasLastBlock;

                if (writeDataRequest.WasLastBlock)
                {
                    var storeFileResponse = await _requestHandler.WaitForResponseAsync<StoreFileResponse>(Timeout).ConfigureAwait(false);
                    if (!storeFileResponse.Successful)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, storeFileResponse.ErrorMessage);
                    }

                    fileWriteCausedReboot = storeFileResponse.FileWriteCausedReboot;
                }
                else
                {
                    await Task.Delay(Duration).ConfigureAwait(false);
                }

                // Example: after block 9999 the counter becomes 10000, and the modulo sets it back
                // to 0.
                fileBlockCount++;
                fileBlockCount %= FileBlockCountCharacters;

            }

            return fileWriteCausedReboot;
        }

        /// <summary>
        /// Same loop as FileWriteBlocksAsync, but each block returns a response object whose
        /// Successful and ErrorMessage decide failure.
        /// </summary>
        private async Task<bool> FileWriteBlocksWithResponseAsync(Stream fileStream, bool storeFileStreaming)
        {
            var fileWriteCausedReboot = false;
            var lastBlock = false;
            var fileBlockCount = 0;
            while (!lastBlock)
            {
                var writeDataRequest = new WriteDataBlockWithResponseRequest()
                {
                    FileStream = fileStream,
                    FileBlockCount = fileBlockCount,
                    WaitForAck = !storeFileStreaming
                };
                var writeData = await _requestHandler.SendRequestAsync(writeDataRequest).ConfigureAwait(false);
                if (!writeData.Successful)
                {
                    throw new PinPadException(PinPadErrorCode.Error, writeData.ErrorMessage);
                }

                lastBlock = writeDataRequest.WasLastBlock;

                if (writeDataRequest.WasLastBlock)
                {
                    var storeFileResponse = await _requestHandler.WaitForResponseAsync<StoreFileResponse>(Timeout).ConfigureAwait(false);
                    if (!storeFileResponse.Successful)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, storeFileResponse.ErrorMessage);
                    }

                    fileWriteCausedReboot = storeFileResponse.FileWriteCausedReboot;
                }
                else
                {
                    await Task.Delay(Duration).ConfigureAwait(false);
                }

                fileBlockCount++;
                fileBlockCount %= FileBlockCountCharacters;

            }

            return fileWriteCausedReboot;
        }



    }
}
