/*
 * Builds the E10 request string that selects an encryption mode. EncryptionMode.Unknown is
 * rejected when the object is constructed.
 */
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class SelectEncryptionModeRequest
    {
        public const string Command = "E10";

        public const string KeyIndex = "0";

        private readonly EncryptionMode encryptionMode;

        public SelectEncryptionModeRequest(EncryptionMode encryptionMode)
        {
            if (encryptionMode == EncryptionMode.Unknown)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Must provide a valid encryption type when setting encryption mode.");
            }

            this.encryptionMode = encryptionMode;
        }

        public string CreateRequestString()
        {
            // The mode is inserted through its string form, followed by FS and the fixed key index
            // "0".
            return Command + encryptionMode + PinPadTransport.StringFs + KeyIndex;
        }
    }
}
