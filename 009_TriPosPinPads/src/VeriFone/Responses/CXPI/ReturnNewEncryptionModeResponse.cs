/*
 * Parses an E11 reply on construction, reading the three characters after the type code as the
 * encryption mode.
 */
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.VeriFone.Requests.CXPI;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.CXPI
{
    public class ReturnNewEncryptionModeResponse
    {
        private const string ResponseType = "E11";
        private const int EncryptionModeIndex = 3;
        private const int EncryptionModeLength = 3;

        public EncryptionMode EncryptionMode { get; set; }

        public ReturnNewEncryptionModeResponse(byte[] byteArrayResponse)
        {
            string response = byteArrayResponse.ToAsciiString();
            ParseResponseString(response);
        }

        public void ParseResponseString(string response)
        {
            if (!response.StartsWith(ResponseType))
            {
                throw new PinPadException(
                    PinPadErrorCode.Error, $"VeriFoneCXpi expected E11 but received {response.Substring(0, ResponseType.Length)}");
            }

            // For "E11VSD" the mode text is "VSD"; ToEnumOrDefault converts it, with
            // EncryptionMode.Unknown passed as the value for text that matches no member.
            var mode = response.Substring(EncryptionModeIndex, EncryptionModeLength);
            EncryptionMode = mode.ToEnumOrDefault(EncryptionMode.Unknown, true);
        }
    }
}
