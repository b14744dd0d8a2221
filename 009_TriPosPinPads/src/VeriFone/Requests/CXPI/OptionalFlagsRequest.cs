/*
 * Builds the D25 request, a fixed-order string of single-digit option flags followed by five RFU
 * characters, and pairs it with an OptionalFlagsResponse. Booleans become 1 or 0 and enums become
 * their numeric values. Validate only checks that RFUBytes is exactly five characters long.
 */
using System;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using ServiceStack;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class OptionalFlagsRequest : RequestHasResponseBase<OptionalFlagsResponse>, IRequestReturnsOptions
    {
        public enum AmexCtlsMode
        {
            Off = 0,

            MSD = 1,

            /// <summary>
            /// Implicitly 2.
            /// </summary>
            EMV
        }

        public enum ValueLinkSupport
        {
            Unload = 0,

            Reload = 1
        }

        public enum VisaCtlsMode
        {
            Off = 0,

            MSD = 1,

            MSDqVSDC,

            /// <summary>
            /// MSDqVSDC is implicitly 2 and qVSDC is 3.
            /// </summary>
            qVSDC
        }

        private const string Command = "D25";

        private const int RFUBytesLen = 5;

        private const string SingleRFUValue = "9";

        public bool IsVisaDebitEnabled { get; set; }

        public bool IsContactlessEnabled { get; set; }

        public bool IsPDOLSupported { get; set; }

        public ValueLinkSupport ValueLinkSupportFlag { get; set; }

        /// <summary>
        /// Appended as plain decimal digits with no padding, so only 0 to 9 keep one character per
        /// flag position.
        /// </summary>
        public int SoftcardNFCSupportFlagRFU { get; set; } = 9;

        public AmexCtlsMode AmexContactlessMode { get; set; } = AmexCtlsMode.MSD;

        public bool IsMobileSupported { get; set; } = true;

        public VisaCtlsMode VisaContactlessMode { get; set; } = VisaCtlsMode.MSD;

        /// <summary>
        /// PadLeft with '9' turns "9" into "99999".
        /// </summary>
        public string RFUBytes { get; set; } = "9".PadLeft(RFUBytesLen, '9');

        public enum DPASCtlsMode
        {
            Off = 0,

            MSD = 1,

            MSDEMV,

            EMV
        }

        public DPASCtlsMode DPASContactlessMode { get; set; } = DPASCtlsMode.MSD;

        public enum MasterCardMChipCtlsMode
        {
            Off = 0,

            MSD = 1,

            MSDEMV
        }

        public MasterCardMChipCtlsMode MastercardMChipContactlessMode { get; set; } = MasterCardMChipCtlsMode.MSD;

        public bool IsFastPaymentServiceSupported { get; set; }

        public override byte[] CreateRequest()
        {
            string request = Command + BuildRequestOptions();
            return request.ToAsciiBytes();
        }

        public override bool Validate()
        {
            // A null RFUBytes fails, because the lifted comparison null == 5 is false.
            return RFUBytes?.Length == 5;
        }

        public override OptionalFlagsResponse CreateTypeResponse()
        {
            return new OptionalFlagsResponse();
        }

        /// <summary>
        /// The order here, with DPAS before Visa, is the order on the wire and differs from the
        /// property order. With all defaults the result is "0000911111099999": four zeros, 9, five
        /// ones for Amex, mobile, DPAS, Visa and Mastercard, then 0 and "99999".
        /// </summary>
        public string BuildRequestOptions()
        {
            var request = new StringBuilder();
            // Convert.ToInt16 turns true into 1 and false into 0; for the enum values it gives
            // their underlying number.
            request.Append(Convert.ToInt16(IsVisaDebitEnabled));
            request.Append(Convert.ToInt16(IsContactlessEnabled));
            request.Append(Convert.ToInt16(IsPDOLSupported));
            request.Append(Convert.ToInt16(ValueLinkSupportFlag));
            request.Append(SoftcardNFCSupportFlagRFU);
            request.Append(Convert.ToInt16(AmexContactlessMode));
            request.Append(Convert.ToInt16(IsMobileSupported));
            request.Append(Convert.ToInt16(DPASContactlessMode));
            request.Append(Convert.ToInt16(VisaContactlessMode));
            request.Append(Convert.ToInt16(MastercardMChipContactlessMode));
            request.Append(Convert.ToInt16(IsFastPaymentServiceSupported));
            request.Append(RFUBytes);
            return request.ToString();
        }
    }
}
