using System;
using TriPos.Shared.Extensions;


namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Wraps an outgoing message in a MUX data frame: FF 5A, data channel byte, channel number,
    /// four ASCII hex length digits, payload, then a big-endian CRC-16. An inner wrapper, if set,
    /// is applied first on wrap and last on unwrap.
    /// </summary>
    public class MUXMessageWrapper : IMessageWrapper
    {
        public IMessageWrapper MessageWrapper { get; set; }
        private const byte DATACHANNEL = 0x64;
        private const int OPENCLOSECHANNELMESSAGELENGTH = 6; //FFZ<ch#> CRC-16 1 Byte Channel command
        private const int FRAMEDATALENGTH = 10;  //FFZD<ch#><2 dlen bytes> 2CRC16
        private const int HEADERLENGTH = 8;      //FFZD<ch#><2 dlen bytes>
        private const int DATALENGTHFIELDLENGTH = 4;
        private const int CRCFIELDLENGTH = 2;
        private static readonly byte[] FRAMEDATAPREFIX = new byte[] { 0xFF, 0x5A };

        public MuxDataChannel ChannelNumber = MuxDataChannel.XPI;

        public byte[] WrapMessage(byte[] message, bool noFrame = false)
        {
            message.ThrowIfArgIsNull(nameof(message));
            // The inner wrapper runs before framing so the length field and CRC cover the
            // inner-wrapped bytes.
            byte[] newMessage = MessageWrapper?.WrapMessage(message, noFrame) ?? message;


            int msgLen = newMessage?.Length ?? 0;

            // Length is written as four uppercase hex ASCII characters, e.g. a 300-byte payload
            // gives "012C". Payloads over 0xFFFF would produce five digits, and only the first
            // four are copied.
            byte[] fmt1Length = System.Text.Encoding.ASCII.GetBytes(msgLen.ToString("X4"));
            // Total size is the 10 framing bytes plus the payload, e.g. a 300-byte payload gives a
            // 310-byte frame.
            byte[] data = new byte[FRAMEDATALENGTH + msgLen];

            int dataIndex = 0;
            dataIndex = AppendData(FRAMEDATAPREFIX, data, dataIndex, FRAMEDATAPREFIX.Length);
            dataIndex = AppendData(new byte[] { DATACHANNEL }, data, dataIndex, 1); //Append MUX data channel 
            dataIndex = AppendData(new[] { (byte)ChannelNumber }, data, dataIndex, 1); //Append MUX channel #
            dataIndex = AppendData(fmt1Length, data, dataIndex, DATALENGTHFIELDLENGTH); //Append FMT-1 Length
            if (newMessage != null)
            {
                dataIndex = AppendData(newMessage, data, dataIndex, msgLen); //Append Message        
            }

            // The CRC covers every byte written so far, prefix through payload, but not the CRC
            // field itself.
            ushort crc = CalculateCRC16(data, dataIndex);

            AppendData(new[] { (byte)((crc & 0xFF00) >> 8), (byte)(crc & 0x00FF) }, data, dataIndex, CRCFIELDLENGTH);

            return data;
        }

        private int AppendData(byte[] buffer, byte[] newData, int idx, int length)
        {
            Array.Copy(buffer, 0, newData, idx, length);
            return idx + length;
        }

        /// <summary>
        /// Frames that are too short or addressed to another channel come back unchanged rather
        /// than throwing, so callers receive them raw.
        /// </summary>
        public byte[] UnwrapMessage(byte[] message)
        {
            if (message == null)
            {
                return null;
            }

            //Needs at least N number of characters
            if (message.Length < FRAMEDATALENGTH ||

                //Must match ffzd<channel#>:
                message[0] != FRAMEDATAPREFIX[0] || message[1] != FRAMEDATAPREFIX[1] || message[2] != DATACHANNEL || message[3] != (byte)ChannelNumber)
            {
                return message;
            }

            //Validate the crc.  Remove the crc bytes from the message, and validate it equals the calculated crc.
            //Exception if doesn't match.
            byte[] crcArray = new byte[message.Length - CRCFIELDLENGTH];
            // The CRC is recomputed over everything except the last two bytes and compared high
            // byte first, matching WrapMessage.
            Array.Copy(message, 0, crcArray, 0, crcArray.Length);
            ushort messageCrc = CalculateCRC16(crcArray, crcArray.Length);
            if (message[crcArray.Length] != (byte)((messageCrc & 0xFF00) >> 8) || message[crcArray.Length + 1] != (byte)(messageCrc & 0x00FF))
            {
                throw new ArgumentException(nameof(message), "MUXMessageWrapper - Invalid crc in message to upwrap");
            }

            //Remove the header (FFZD<ch#><length>) and the trailing CRC
            byte[] rtn = new byte[message.Length - FRAMEDATALENGTH];
            // Skips the 8 header bytes and drops the 2 CRC bytes, so a 310-byte frame yields 300
            // payload bytes. The length field itself is not checked against the actual size.
            Array.Copy(message, 8, rtn, 0, message.Length - FRAMEDATALENGTH);
            return MessageWrapper?.UnwrapMessage(rtn) ?? rtn;
        }

        /// <summary>
        /// Gets the byte[] values used for other MUX functionality other than DATA transmission
        /// </summary>
        /// <param name="actionByte"></param>
        /// <returns></returns>
        public byte[] GetChannelMessage(byte actionByte)
        {
            // Channel commands are always 6 bytes: FF 5A, command byte, channel number, then a
            // 2-byte CRC.
            byte[] data = new byte[OPENCLOSECHANNELMESSAGELENGTH];
            int idx = 0;
            idx = AppendData(FRAMEDATAPREFIX, data, idx, FRAMEDATAPREFIX.Length);
            idx = AppendData(new byte[] { actionByte }, data, idx, 1); //Append MUX channel command
            idx = AppendData(new[] { (byte)ChannelNumber }, data, idx, 1); //Append MUX channel #

            ushort crc = CalculateCRC16(data, idx);
            AppendData(new[] { (byte)((crc & 0xFF00) >> 8), (byte)(crc & 0x00FF) }, data, idx, CRCFIELDLENGTH);

            return data;
        }

        /// <summary>
        /// Returns the command byte at index 2 of a reply, or null when the reply is null, shorter
        /// than 6 bytes or lacks the FF 5A prefix. The reply CRC is not checked.
        /// </summary>
        public byte? GetChannelMessageReply(byte[] message)
        {
            if (message == null)
            {
                return null;
            }

            //Needs at least N number of characters
            if (message.Length < OPENCLOSECHANNELMESSAGELENGTH ||
                //Must match ffz:
                message[0] != FRAMEDATAPREFIX[0] || message[1] != FRAMEDATAPREFIX[1])
            {
                //Don't throw exception if not valid.  Invalid when the reader stops responding potentially with an ACK.
                return null;
            }

            return message[2];
        }

        /// <summary>
        /// Reflected CRC-16 with polynomial 0x8408, processing each byte LSB first, starting from
        /// 0xFFFF with no final XOR.
        /// </summary>
        private ushort CalculateCRC16(byte[] data, int size, int initCRC = 0xFFFF)
        {
            int j;
            int crc = initCRC;
            for (int i = 0; i < size; ++i)
            {
                var dataWord = (ushort)(((crc & 0xFF) ^ data[i]));
                for (j = 0; j < 8; ++j)
                {
                    dataWord = (dataWord & 1) != 0 ? (ushort)((dataWord >> 1) ^ 0x8408) : (ushort)(dataWord >> 1);
                }
                crc = (crc >> 8) ^ dataWord;
            }

            return (ushort)crc;
        }
    }
}
