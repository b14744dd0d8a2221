/*
 * Frames outgoing pin pad messages and reverses that framing. DelimitedMessageWrapper builds STX,
 * payload, ETX, LRC. LengthPrefixMessageWrapper puts a two-byte big-endian length in front of that
 * same frame, or in front of the bare payload when noFrame is set. In every framed case the LRC is
 * the XOR of the payload and ETX bytes. Unwrapping checks for STX at index 0 and ETX second to
 * last, copies the payload out, and then verifies the LRC, throwing ArgumentException on a
 * mismatch.
 */
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.Transport
{
    public class DelimitedMessageWrapper : IMessageWrapper
    {
        private readonly int lrcLength = 1;
        private readonly int stxLength = 1;
        private readonly int etxLength = 1;
        private readonly byte stxByte = PinPadTransport.Stx;
        private readonly byte etxByte = PinPadTransport.Etx;

        /// <summary>
        /// The negative indexes are offsets from the end of the array: ETX sits at Length - 2 and
        /// the LRC at Length - 1.
        /// </summary>
        private const int STXINDEX = 0;
        private const int ETXINDEX = -2;
        private const int LRCINDEX = -1;

        /// <summary>
        /// Both start at 1, skipping STX, so the LRC covers the payload and ETX on wrap and on
        /// unwrap alike.
        /// </summary>
        const int WRAPPED_MESSAGE_LRC_START_INDEX = 1;
        const int UNWRAPPED_MESSAGE_LRC_START_INDEX = 1;

        public byte[] WrapMessage(byte[] message, bool noFrame = false)
        {
            message.ThrowIfArgIsNull(nameof(message));

            //add length, STX and ETX and LRC
            var generatedMessageLength = (ushort)(stxLength + message.Length + etxLength + lrcLength);

            // The frame is the payload plus three bytes, and the ushort cast keeps only the low 16
            // bits of that sum. Example: payload 0x31 gives 02 31 03 followed by LRC 0x31 ^ 0x03 =
            // 0x32.
            var generatedMessage = new byte[generatedMessageLength];
            generatedMessage[STXINDEX] = stxByte;

            message.CopyTo(generatedMessage, UNWRAPPED_MESSAGE_LRC_START_INDEX);
            generatedMessage[generatedMessage.Length + ETXINDEX] = etxByte;

            // ETX must be in place before this call, because CalculateLrc includes it and stops
            // just before the last byte.
            generatedMessage[generatedMessage.Length + LRCINDEX] = CalculateLrc(generatedMessage, WRAPPED_MESSAGE_LRC_START_INDEX);

            return generatedMessage;
        }

        public byte[] UnwrapMessage(byte[] message)
        {
            if (message == null)
            {
                return null;
            }
            // A buffer that does not start with STX, or has no ETX at Length - 2, is returned
            // unchanged rather than rejected.
            if (message[STXINDEX] != stxByte)
            {
                return message;
            }
            if (message[message.Length + ETXINDEX] != etxByte)
            {
                return message;
            }

            // Subtracting STX, ETX and LRC from the length leaves the payload, which is copied
            // starting at index 1.
            var unwrappedMessage = new byte[message.Length - 3];
            System.Array.Copy(message, stxLength, unwrappedMessage, 0, unwrappedMessage.Length);

            // The LRC check runs after the copy, and on a mismatch it throws, so the copied
            // payload is never returned.
            ValidateLRC(message);

            return unwrappedMessage;
        }

        void ValidateLRC(byte[] message)
        {

            var lrc = CalculateLrc(message, UNWRAPPED_MESSAGE_LRC_START_INDEX);

            if (lrc != message[message.Length + LRCINDEX])
            {
                throw new System.ArgumentException("message", "DelimitedMessageWrapper - Received invalid lrc in message to upwrap");
            }
        }

        /// <summary>
        /// XORs every byte from startIndex up to, but not including, the last byte, which is where
        /// the LRC lives.
        /// </summary>
        byte CalculateLrc(byte[] message, int startIndex)
        {
            byte lrc = 0;
            for (var i = startIndex; i < message.Length - 1; i++)
            {
                lrc ^= message[i];
            }
            return lrc;
        }
    }

    public class LengthPrefixMessageWrapper : IMessageWrapper
    {
        private readonly int lengthHeaderLength = 2;
        private readonly int lrcLength = 1;
        private readonly int stxLength = 1;
        private readonly int etxLength = 1;
        private readonly byte stxByte = PinPadTransport.Stx;
        private readonly byte etxByte = PinPadTransport.Etx;

        private const int STXINDEX = 0;
        private const int ETXINDEX = -2;
        private const int LRCINDEX = -1;

        /// <summary>
        /// Wrapping starts at 3 to skip the two length bytes and STX. Unwrapping starts at 1
        /// because its input begins at STX with no length header.
        /// </summary>
        const int WRAPPED_MESSAGE_LRC_START_INDEX = 3;
        const int UNWRAPPED_MESSAGE_LRC_START_INDEX = 1;

        public byte[] WrapMessage(byte[] message, bool noFrame = false)
        {
            message.ThrowIfArgIsNull(nameof(message));

            byte[] generatedMessage;

            // With noFrame, the header holds the payload length and only the payload follows, with
            // no STX, ETX or LRC.
            if (noFrame)
            {
                var generatedMessageLength = (ushort)(message.Length);
                generatedMessage = new byte[generatedMessageLength + lengthHeaderLength];
                generatedMessage[0] = (byte)(generatedMessageLength >> 8);
                generatedMessage[1] = (byte)(generatedMessageLength);

                message.CopyTo(generatedMessage, 2);
            }
            else
            {
                //add length, STX and ETX and LRC
                var generatedMessageLength = (ushort)(stxLength + message.Length + etxLength + lrcLength);

                // The header counts the framed bytes but not itself, high byte first. Example: a
                // 3-byte payload gives header 00 06 and an 8-byte result: two header bytes, STX,
                // three payload bytes, ETX, LRC.
                generatedMessage = new byte[lengthHeaderLength + generatedMessageLength];
                generatedMessage[0] = (byte)(generatedMessageLength >> 8);
                generatedMessage[1] = (byte)(generatedMessageLength);

                generatedMessage[2] = stxByte;

                message.CopyTo(generatedMessage, 3);
                generatedMessage[generatedMessage.Length + ETXINDEX] = etxByte;

                generatedMessage[generatedMessage.Length + LRCINDEX] = CalculateLrc(generatedMessage, WRAPPED_MESSAGE_LRC_START_INDEX);
            }


            return generatedMessage;
        }


        public byte[] UnwrapMessage(byte[] message)
        {
            if (message == null)
            {
                return null;
            }
            // Checks for STX at index 0, so the two-byte length header must already be removed;
            // any other input comes back unchanged.
            if (message[STXINDEX] != stxByte)
            {
                return message;
            }
            if (message[message.Length + ETXINDEX] != etxByte)
            {
                return message;
            }

            var unwrappedMessage = new byte[message.Length - 3];
            System.Array.Copy(message, stxLength, unwrappedMessage, 0, unwrappedMessage.Length);

            ValidateLRC(message);

            return unwrappedMessage;
        }

        void ValidateLRC(byte[] message)
        {

            var lrc = CalculateLrc(message, UNWRAPPED_MESSAGE_LRC_START_INDEX);

            if (lrc != message[message.Length + LRCINDEX])
            {
                throw new System.ArgumentException("message", "VerifoneMxMessageWrapper - Received invalid lrc in message to upwrap");
            }
        }

        byte CalculateLrc(byte[] message, int startIndex)
        {
            byte lrc = 0;
            for (var i = startIndex; i < message.Length - 1; i++)
            {
                lrc ^= message[i];
            }
            return lrc;
        }
    }
}
