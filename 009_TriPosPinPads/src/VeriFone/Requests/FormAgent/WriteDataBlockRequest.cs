/*
 * Sends one block of a file upload as an XDAT command that mixes ASCII header text with raw file
 * bytes. Setting FileStream reads the next block of up to 4000 bytes from the stream's current
 * position and records whether the stream has reached its end. CreateRequest then writes the
 * command, a field separator, and N on the last block or Y otherwise. After that it writes the
 * byte count and block number as four digits each, followed by the bytes. Each block needs
 * FileStream set again and FileBlockCount updated before CreateRequest.
 */
using TriPos.PinPads.Common;
using System.IO;
using System.Text;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class WriteDataBlockRequest : RequestBase
    {
        private const string Command = "XDAT";
        private const string XdatMoreDataYes = "Y";
        private const string XdatMoreDataNo = "N";
        private const int StoreFileBlockSize = 4000;

        /// <summary>
        /// This buffer is reused for every block. Only the first fileDataReadCount bytes are valid
        /// after a read.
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
                    fileDataReadCount = value.Read(fileData, 0, fileData.Length);
                    // Position and Length need a seekable stream. A 10000-byte stream read three
                    // times yields 4000, 4000 and 2000 bytes, and only the third read sets
                    // lastBlock.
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
                // A third block of 2000 bytes gives the header N, 2000, 0003, followed by the
                // data.
                WriteToMemoryStream(fileDataReadCount.ToString("D4"), sb);// block size
                WriteToMemoryStream(FileBlockCount.ToString("D4"), sb); // block count
                sb.Write(this.fileData, 0, fileDataReadCount);
                return sb.ToArray();
            }
        }

        public override bool Validate()
        {
            // A read of 0 bytes at the end of the stream fails validation. So does a null or
            // unreadable stream.
            return hasValue && fileDataReadCount > 0;

        }

        void WriteToMemoryStream(string str, MemoryStream builder)
        {
            // The count is str.Length, which equals the ASCII byte count because ASCII encodes one
            // byte per char.
            builder.Write(Encoding.ASCII.GetBytes(str), 0, str.Length);
        }
    }
}
