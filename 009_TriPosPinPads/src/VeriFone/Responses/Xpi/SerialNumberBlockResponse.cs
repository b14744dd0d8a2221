/*
 * Parses an S95 version reply into a new XpiVersionInformation. The reply must start with 00 and
 * split into at least four fields: field 1 gives the application version, field 3 the operating
 * system version, and field 2 packs the security version, EMV kernel version and serial number in
 * fixed-width columns. Successful is true once XpiInfo has been built.
 */
using System;
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.Xpi
{
    /// <summary>
    /// This class handles an update Serial Number Block response.
    /// </summary>
    public class SerialNumberBlockResponse : ResponseBase
    {
        /// <summary>
        /// Used as the required prefix of the whole reply, not as a field value.
        /// </summary>
        public const string SuccessValue = "00";

        /// <summary>
        /// Minimum number of response fields
        /// </summary>
        public const int MinimumResponseFieldCount = 4;

        /// <summary>
        /// The xpi version information
        /// </summary>
        private XpiVersionInformation xpiInfo;

        /// <summary>
        /// Gets the information.
        /// </summary>
        /// <value>The information.</value>
        public XpiVersionInformation XpiInfo
        {
            get
            {
                return this.xpiInfo;
            }
        }

        public override bool Successful
        {
            get
            {
                return this.XpiInfo != null;
            }
        }

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();

            // The success code is checked as a prefix of the whole reply, before any split.
            if (!responseString.StartsWith(SerialNumberBlockResponse.SuccessValue))
            {
                this.ErrorMessage = "VerifoneFormAgentXPI S95 error";
                return false;
            }

            string[] xpiFields = responseString.Split(TriPos.Shared.PinPadConstants.SeparatorField);

            // check if the response have at least MINIMUM_RESPONSE_FIELD_COUNT (4) parameter
            if (xpiFields.Length < SerialNumberBlockResponse.MinimumResponseFieldCount)
            {
                this.ErrorMessage = "VerifoneFormAgentXPI S95 error response fields f=" + xpiFields.Length;
                return false;
            }

            // Needs at least 18 characters, or the second Substring throws
            // ArgumentOutOfRangeException. Example: nine characters SEC1 plus padding, nine
            // characters EMV2 plus padding, then SN123 give SecurityVersion SEC1, EmvKernelVersion
            // EMV2 and SerialNumber SN123 after trimming.
            string securityFields = xpiFields[2];

            // Created only after both checks pass, so a reply rejected earlier returns false
            // without touching an XpiInfo from a previous parse.
            this.xpiInfo = new XpiVersionInformation();

            this.xpiInfo.SecurityVersion = securityFields.Substring(0, 9).Trim();
            this.xpiInfo.EmvKernelVersion = securityFields.Substring(9, 9).Trim();
            if (string.IsNullOrEmpty(this.xpiInfo.SerialNumber))
            {
                this.xpiInfo.SerialNumber = securityFields.Substring(18).Trim();
            }

            // append new versions to existing versions, so they can all be logged at the same time
            if (string.IsNullOrEmpty(this.xpiInfo.ApplicationVersion))
            {
                this.xpiInfo.ApplicationVersion = xpiFields[1].Trim();
            }
            else
            {
                this.xpiInfo.ApplicationVersion += "~";
                this.xpiInfo.ApplicationVersion += xpiFields[1].Trim();
            }

            if (string.IsNullOrEmpty(this.xpiInfo.OperatingSystemVersion))
            {
                this.xpiInfo.OperatingSystemVersion = xpiFields[3].Trim();
            }
            else
            {
                this.xpiInfo.OperatingSystemVersion += "~";
                this.xpiInfo.OperatingSystemVersion += xpiFields[3].Trim();
            }

            return true;
        }
    }
}
