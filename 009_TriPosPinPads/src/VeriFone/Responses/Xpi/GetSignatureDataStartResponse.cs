using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.VeriFone.Responses.Xpi
{
    /// <summary>
    /// Class to hold response from Get Signature S01
    /// </summary>
    public class GetSignatureDataStartResponse : ResponseBase
    {
        /// <summary>
        /// The command code
        /// </summary>
        private const string SignatureCommandStartResponse = "S01";

        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedMinByteResponseCount = 8;

        /// <summary>
        /// The total data bytes length
        /// </summary>
        private const int TotalDataBytesLen = 5;

        /// <summary>
        /// The number bytes per packet length
        /// </summary>
        private const int NumBytesPerPacketLen = 4;

        /// <summary>
        /// The signature file format length
        /// </summary>
        private const int SignatureFileFormatLen = 1;

        /// <summary>
        /// The endian length
        /// </summary>
        private const int EndianLen = 1;

        /// <summary>
        /// The resolution length
        /// </summary>
        private const int ResolutionLen = 3;

        /// <summary>
        /// The isSuccessful
        /// </summary>
        private bool isSuccessful;

        /// <summary>
        /// Gets or sets the total data bytes.
        /// </summary>
        /// <value>
        /// The total data bytes.
        /// </value>
        public int TotalDataBytes { get; set; }

        /// <summary>
        /// Gets or sets the number bytes per packet.
        /// </summary>
        /// <value>
        /// The number bytes per packet.
        /// </value>
        public int NumBytesPerPacket { get; set; }

        /// <summary>
        /// Gets or sets the signature file format, B - BMP
        /// </summary>
        /// <value>
        /// The signature file format, B - BMP.
        /// </value>
        public char SignatureFileFormat { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether endian byte order.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is little endian; otherwise, <c>false</c>.
        /// </value>
        public bool IsLittleEndian { get; set; }

        /// <summary>
        /// Gets or sets the resolution
        /// </summary>
        /// <value>
        /// The resolution.
        /// </value>
        public int Resolution { get; set; }

        /// <inheritdoc/>
        public override bool Successful => this.isSuccessful;

        /// <summary>
        /// Layout after "S01": total bytes (5 digits), bytes per packet (4), file format (1),
        /// endian flag (1) and resolution (3), 17 characters in total.
        /// </summary>
        public override bool ParseResponse(byte[] response)
        {
            this.isSuccessful = false;
            var responsestring = response.ToAsciiString();

            // Inspect if response expected
            if (responsestring.Length < GetSignatureDataStartResponse.ExpectedMinByteResponseCount)
            {
                this.ErrorMessage = ErrorMessages.InvalidPindPadResponse + " : VerifoneFAXPI S01 invalid response count: " + responsestring.Length + " expected: " + GetSignatureDataStartResponse.ExpectedMinByteResponseCount;
                return this.isSuccessful;
            }

            if (!responsestring.StartsWith(GetSignatureDataStartResponse.SignatureCommandStartResponse))
            {
                this.ErrorMessage = " S01 invalid response, rsps=" + (responsestring.Length < 3 ? responsestring : responsestring.Substring(0, 3));
                return this.isSuccessful;
            }

            // Total bytes sits at offset 3, bytes per packet at 8.
            this.TotalDataBytes = int.Parse(responsestring.Substring(GetSignatureDataStartResponse.SignatureCommandStartResponse.Length, GetSignatureDataStartResponse.TotalDataBytesLen));
            this.NumBytesPerPacket = int.Parse(responsestring.Substring(GetSignatureDataStartResponse.SignatureCommandStartResponse.Length + GetSignatureDataStartResponse.TotalDataBytesLen, GetSignatureDataStartResponse.NumBytesPerPacketLen));
            // The file format character is at offset 12.
            this.SignatureFileFormat = char.Parse(responsestring.Substring(GetSignatureDataStartResponse.SignatureCommandStartResponse.Length + GetSignatureDataStartResponse.TotalDataBytesLen + GetSignatureDataStartResponse.NumBytesPerPacketLen, GetSignatureDataStartResponse.SignatureFileFormatLen));
            // Only "1" means little-endian; any other value at offset 13 is read as big-endian.
            this.IsLittleEndian = responsestring.Substring(GetSignatureDataStartResponse.SignatureCommandStartResponse.Length + GetSignatureDataStartResponse.TotalDataBytesLen + GetSignatureDataStartResponse.NumBytesPerPacketLen + GetSignatureDataStartResponse.SignatureFileFormatLen, EndianLen) == "1";
            // Resolution is the three digits at offsets 14 to 16; int.Parse throws on non-digits.
            this.Resolution = int.Parse(responsestring.Substring(GetSignatureDataStartResponse.SignatureCommandStartResponse.Length + GetSignatureDataStartResponse.TotalDataBytesLen + GetSignatureDataStartResponse.NumBytesPerPacketLen + GetSignatureDataStartResponse.SignatureFileFormatLen + EndianLen, ResolutionLen));

            this.isSuccessful = true;
            return this.isSuccessful;
        }
    }
}
