/*
 * Sends one block of a file upload as an XDAT command and pairs it with a WriteDataBlockResponse
 * to parse the device's reply. Setting FileStream reads the next block of up to 4000 bytes and
 * notes whether the stream has reached its end. CreateRequest writes the command, a field
 * separator, N on the last block or Y otherwise, the byte count and block number as four digits
 * each, and then the raw bytes. Each block needs FileStream set again and FileBlockCount updated
 * before CreateRequest.
 */
using System.IO;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class WriteDataBlockWithResponseRequest : RequestHasResponseBase<WriteDataBlockResponse>
    {
        private const string Command = "XDAT";
        private const string XdatMoreDataYes = "Y";
        private const string XdatMoreDataNo = "N";
        private const int StoreFileBlockSize = 4000;

        /// <summary>
        /// This buffer is reused for every block. Only the first fileDataReadCount bytes are sent.
        /// </summary>
        private byte[] fileData = new byte[StoreFileBlockSize];
        private bool lastBlock;
        private bool hasValue;
        private int fileDataReadCount;

        public Stream FileStream
        {
            set
            {
                if (value != null && value.CanRead)
                {
                    hasValue = true;
                    // A single Read can return fewer bytes than requested. The count actually read
                    // is what goes into the header and body.
                    fileDataReadCount = value.Read(fileData, 0, fileData.Length);
                    // Position and Length need a seekable stream. A stream of exactly 4000 bytes
                    // fills one block and marks it last, so its header starts with N, 4000.
                    lastBlock = value.Position >= value.Length;
                }
                else
                {
                    hasValue = false;
                }
            }
        }

        public int FileBlockCount { get; set; }

        public bool WasLastBlock { get { return lastBlock; } }

        public override byte[] CreateRequest()
        {
            using (MemoryStream sb = new MemoryStream())
            {
                // command
                WriteToMemoryStream(Command, sb);
                WriteToMemoryStream(PinPadTransport.StringFs, sb);
                WriteToMemoryStream(WasLastBlock ? XdatMoreDataNo : XdatMoreDataYes, sb);
                WriteToMemoryStream(fileDataReadCount.ToString("D4"), sb);// block size
                // Block number 12 is written as 0012. Numbers above 9999 produce more than four
                // digits.
                WriteToMemoryStream(FileBlockCount.ToString("D4"), sb); // block count
                sb.Write(this.fileData, 0, fileDataReadCount);
                return sb.ToArray();
            }
        }

        public override bool Validate()
        {
            // A null or unreadable stream fails validation, and so does a read that returned no
            // bytes.
            return hasValue && fileDataReadCount > 0;
        }

        public override WriteDataBlockResponse CreateTypeResponse()
        {
            return new WriteDataBlockResponse();
        }

        void WriteToMemoryStream(string str, MemoryStream builder)
        {
            // The count is str.Length, which equals the ASCII byte count because ASCII encodes one
            // byte per char.
            builder.Write(Encoding.ASCII.GetBytes(str), 0, str.Length);
        }
    }
}
