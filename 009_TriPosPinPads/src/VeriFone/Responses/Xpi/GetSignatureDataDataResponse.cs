using System;
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.VeriFone.Responses.Xpi
{
    /// <summary>
    /// Class to hold response from Get Signature S02
    /// </summary>
    public class GetSignatureDataDataResponse : ResponseBase
    {
        /// <summary>
        /// The S02 response code
        /// </summary>
        private const string SignatureCommandDataResponse = "S02";

        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedMinByteResponseCount = 8;

        /// <summary>
        /// The more to come field length
        /// </summary>
        private const int MoreIndicatorFieldLen = 1;

        /// <summary>
        /// The signature data length field length
        /// </summary>
        private const int SigDataLenInPacketFieldLen = 4;

        /// <summary>
        /// The MO_RE_TO_COME_YES
        /// </summary>
        public const char MoreToComeYes = 'Y';

        /// <summary>
        /// The MO_RE_TO_COME_NO
        /// </summary>
        public const char MoreToComeNo = 'N';

        /// <summary>
        /// The MO_RE_TO_COME_CLEARED
        /// </summary>
        public const char MoreToComeCleared = 'c';

        /// <summary>
        /// The isSuccessful
        /// </summary>
        private bool isSuccessful;

        /// <summary>
        /// Gets or sets the more data to come indicator.
        /// </summary>
        /// <value>The more data to come indicator.</value>
        public char MoreToCome { get; set; }

        /// <summary>
        /// Gets or sets the signature data length.
        /// </summary>
        /// <value>The signature data length.</value>
        public int SigDataLen { get; set; }

        /// <summary>
        /// Gets or sets the signature data.
        /// </summary>
        /// <value>The signature data.</value>
        public byte[] SigData { get; set; }

        /// <inheritdoc/>
        public override bool Successful => this.isSuccessful;

        /// <summary>
        /// Layout is "S02", one more-to-come character, a four-digit length, then that many raw
        /// signature bytes.
        /// </summary>
        public override bool ParseResponse(byte[] response)
        {
            // Cleared first so a failed parse is never reported as success.
            this.isSuccessful = false;
            var responsestring = response.ToAsciiString();

            // Inspect if response expected
            if (responsestring.Length < GetSignatureDataDataResponse.ExpectedMinByteResponseCount)
            {
                this.ErrorMessage = ErrorMessages.InvalidPindPadResponse + " : VerifoneFAXPI S02 invalid response count: " + responsestring.Length + " expected: " + GetSignatureDataDataResponse.ExpectedMinByteResponseCount;
                return this.isSuccessful;
            }

            if (!responsestring.StartsWith(GetSignatureDataDataResponse.SignatureCommandDataResponse))
            {
                this.ErrorMessage = " S02 invalid response, rsps=" + (responsestring?.Length < 3 ? responsestring : responsestring?.Substring(0, 3));
                return this.isSuccessful;
            }

            // The flag is one of 'Y', 'N' or 'c'; it is stored as received without checking
            // against those constants.
            this.MoreToCome = char.Parse(responsestring.Substring(GetSignatureDataDataResponse.SignatureCommandDataResponse.Length, MoreIndicatorFieldLen));
            // int.Parse throws when the length field is not numeric.
            this.SigDataLen = int.Parse(responsestring.Substring(GetSignatureDataDataResponse.SignatureCommandDataResponse.Length + MoreIndicatorFieldLen, SigDataLenInPacketFieldLen));
            this.SigData = new byte[this.SigDataLen];
            // The data is copied from the original bytes, not the ASCII string, so binary
            // signature data survives. For length 0123 bytes 8 to 130 are copied; a shorter packet
            // makes Array.Copy throw.
            Array.Copy(response, GetSignatureDataDataResponse.SignatureCommandDataResponse.Length + MoreIndicatorFieldLen + SigDataLenInPacketFieldLen, this.SigData, 0, this.SigDataLen);

            this.isSuccessful = true;
            return this.isSuccessful;
        }
    }
}
