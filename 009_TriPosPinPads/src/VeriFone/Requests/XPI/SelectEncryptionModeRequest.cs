/*
 * Builds an E10 request that selects an encryption mode, and supplies an empty
 * SelectEncryptionModeResponse to receive the reply.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.Xpi
{
    public class SelectEncryptionModeRequest : RequestHasResponseBase<SelectEncryptionModeResponse>
    {
        private const string Command = "E10";
        private const string EncryptionModeVerifoneSecureData = "VSD";
        private const string EncryptionModeVSDDataInACIMode = "ACI";
        private const string EncryptionModeVSPEncryption = "VSP";
        private const string EncryptionModePKIEncryption = "PKI";
        private const string EncryptionModeNoEncryption = "NOE";

        public override byte[] CreateRequest()
        {
            // The mode cannot be chosen by callers: the request is always "E10VSD", the command
            // code followed directly by the three-letter mode with no separator, which is why
            // Validate simply returns true.
            var sb = new StringBuilder();
            sb.Append(Command);
            sb.Append(EncryptionModeVerifoneSecureData);
            return sb.ToASCIIBytes();
        }

        public override bool Validate()
        {
            return true;
        }

        public override SelectEncryptionModeResponse CreateTypeResponse()
        {
            return new SelectEncryptionModeResponse();
        }
    }
}
