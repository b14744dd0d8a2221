using System;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Handles the response from an XDAT request.
    /// </summary>
    public class ReadDataBlockResponse : ResponseBase
    {
        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedMininumResponseCount = 2;

        private const string SuccessValue = "1";

        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XDAT";

        /// <summary>
        /// The XDAT response more data yes
        /// </summary>
        private const string XdatMoreDataYes = "Y";

        /// <summary>
        /// The XDAT response more data no
        /// </summary>
        private const string XdatMoreDataNo = "N";

        /// <summary>
        /// Gets or sets the RET_VAL.
        /// </summary>
        /// <value>The RET_VAL.</value>
        public string RetVal { get; set; }

        /// <inheritdoc/>
        public override bool Successful => this.RetVal == "1";

        /// <summary>
        /// Gets or sets a value indicating whether [more blocks to come].
        /// </summary>
        /// <value><c>true</c> if [more blocks to come]; otherwise, <c>false</c>.</value>
        public bool MoreBlocks { get; set; }

        /// <summary>
        /// Gets or sets the sequence number field.
        /// </summary>
        /// <value>The sequence number field.</value>
        public string SequenceNumberField { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length { get; set; }

        /// <summary>
        /// The raw response data.
        /// </summary>
        public byte[] Response { get; set; }

        public override bool ParseResponse(byte[] response)
        {
            // Null is checked before converting, unlike most replies here, since the raw bytes are
            // kept.
            if (response == null)
            {
                this.ErrorMessage = "VerifoneFA XDAT response is null";
                return false;
            }

            // The raw bytes are kept for the caller to extract the block data.
            this.Response = response;

            string responseString = response.ToAsciiString();
            string[] fields = responseString.Split(PinPadConstants.SeparatorField);
            if (fields[0] != Command)
            {
                this.ErrorMessage = ErrorMessages.InvalidPindPadResponse + " : VerifoneFAXPI XDAT invalid response type: " + fields[0];
                return false;
            }

            // Despite the constant name, exactly two fields are required.
            if (fields.Length != ExpectedMininumResponseCount)
            {
                this.ErrorMessage = "VerifoneFAXPI XDAT invalid field count: " + fields.Length + " expected: " + ExpectedMininumResponseCount;
                return false;
            }

            // The second field must start with a flag (1 character), a length (4) and a sequence
            // number (4), nine characters in all.
            if (fields[1].Length < 9)
            {
                this.ErrorMessage = "VerifoneFA XDAT length=" + fields[1].Length;
                return false;
            }

            string moreFragmentLengthFlag = fields[1].Substring(0, 1);
            // Any flag other than "Y", including "N", means no more blocks.
            if (moreFragmentLengthFlag == XdatMoreDataYes)
            {
                this.MoreBlocks = true;
            }
            else
            {
                this.MoreBlocks = false;
            }

            // For "Y01280003" the length is 128 and the sequence number field is "0003".
            string fragmentLen = fields[1].Substring(1, 4);
            int len;
            if (int.TryParse(fragmentLen, out len))
            {
                this.Length = len;
            }
            else
            {
                this.ErrorMessage = "VerifoneFA XDAT length field error";
                return false;
            }

            this.SequenceNumberField = fields[1].Substring(5, 4);

            return true;
        }
    }
}
