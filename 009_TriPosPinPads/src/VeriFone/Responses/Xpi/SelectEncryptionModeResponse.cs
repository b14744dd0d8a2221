namespace TriPos.PinPads.VeriFone.Responses.Xpi
{
    using System;
    using TriPos.PinPads.Common;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;

    /// <summary>
    /// The SelectEncryptionModeResponse class.
    /// </summary>
    public class SelectEncryptionModeResponse : ResponseBase
    {
        /// <summary>
        /// The ResponseCode
        /// </summary>
        public const string ResponseCode = "E11";

        /// <summary>
        /// The encryption mode verifone secure data
        /// </summary>
        private const string EncryptionModeVerifoneSecureData = "VSD";

        /// <summary>
        /// The ENCRYPTION_MODE_Verifone_SECURE_DATA_IN_ACI
        /// </summary>
        private const string EncryptionModeVSDDataInACIMode = "ACI";

        /// <summary>
        /// The ENCRYPTION_MODE_Verifone_SECURE_PKCS
        /// </summary>
        private const string EncryptionModeVSPEncryption = "VSP";

        /// <summary>
        /// The ENCRYPTION_MODE_PKI_ENCRYPTION_MODE
        /// </summary>
        private const string EncryptionModePKIEncryption = "PKI";

        /// <summary>
        /// The ENCRYPTION_MODE_NO_ENCRYPTION_KEY_INJECTION_MODE
        /// </summary>
        private const string EncryptionModeNoEncryption = "NOE";

        /// <summary>
        /// The isSuccessful
        /// </summary>
        private bool isSuccessful;

        /// <summary>
        /// Reflects only the last call to ParseResponse; false before any parse.
        /// </summary>
        public override bool Successful => isSuccessful;

        /// <inheritdoc/>
        public override bool ParseResponse(byte[] response)
        {
            // Reset first so a failed parse never leaves a previous success visible.
            isSuccessful = false;
            string responseString = response.ToAsciiString();
            if (!responseString.StartsWith(ResponseCode))
            {
                ErrorMessage = "VerifoneFAXPI E11 response type=" + responseString;
                return isSuccessful;
            }

            // The remainder after the three-character code names the encryption mode.
            string cardDataResponse = responseString.Substring(SelectEncryptionModeResponse.ResponseCode.Length);

            // support ACI mode and VSD
            if (!cardDataResponse.StartsWith(EncryptionModeVerifoneSecureData))
            {
                // Modes other than VSD, such as ACI, are logged but still accepted as success.
                Log.Warn($"VerifoneFAXPI E11 response code={cardDataResponse}");
            }

            isSuccessful = true;
            return isSuccessful;
        }
    }
}
