/*
 * Builds a D25 request carrying a fixed-position string of option digits, and supplies an empty
 * OptionalFlagsResponse for the reply. Each boolean and enum property adds one digit in a set
 * order, then the seven reserved characters in RFUBytes follow; Validate only checks that this
 * reserved block has length seven.
 */
using System;
using System.Text;
using ServiceStack;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.Xpi
{
    public class OptionalFlagsRequest : RequestHasResponseBase<OptionalFlagsResponse>, IRequestReturnsOptions
    {
        private const string Command = "D25";
        public string BuiltFlagsString;
        private const int RFUBytesLen = 7;
        private const string SingleRFUValue = "0";

        public bool IsVisaDebitEnabled { get; set; }
        public enum CtlsMode
        {
            Emv,
            MsdOnly,
            Disable,
        }
        public CtlsMode ContactlessMode { get; set; } = CtlsMode.MsdOnly;
        public bool IsPDOLSupported { get; set; }
        public enum ValueLinkSupport
        {
            Unload,
            Reload,
        }
        public ValueLinkSupport ValueLinkSupportFlag { get; set; }
        public int SoftcardNFCSupportFlagRFU { get; set; }
        public enum AmexCtlsMode
        {
            Default,
            MSD,
            EMV,
        }
        public AmexCtlsMode AmexContactlessMode { get; set; }
        public bool IsMobileSupported { get; set; }
        public enum MxUSDDebitEMVAidFlags
        {
            UseExisting,
            IncludePreferredAIDs,
            ConfigureUsingCommand,
        }
        public MxUSDDebitEMVAidFlags USDDebitEmvAidFlags { get; set; }
        public bool IsPayPassMobileSupportEnabled { get; set; }
        /// <summary>
        /// Padding the single "0" on the left to length 7 with '0' gives the default "0000000".
        /// </summary>
        public string RFUBytes { get; set; } = SingleRFUValue.PadLeft(RFUBytesLen, SingleRFUValue[0]);

        public override byte[] CreateRequest()
        {
            string request = Command + BuildRequestOptions(); 
            return request.ToAsciiBytes();
        }

        public override bool Validate()
        {
            // A null RFUBytes makes the left side null, which is not equal to 7, so validation
            // fails.
            return RFUBytes?.Length == RFUBytesLen;
        }

        public override OptionalFlagsResponse CreateTypeResponse()
        {
            return new OptionalFlagsResponse();
        }

        /// <summary>
        /// Each value's position is set by the order of the appends below. With all defaults the
        /// result is "010000000" followed by "0000000": only ContactlessMode adds a 1, because
        /// MsdOnly is the second member of its enum.
        /// </summary>
        public string BuildRequestOptions()
        {
            StringBuilder sb = new StringBuilder();
            // Convert.ToInt16 turns false or true into 0 or 1 and an enum into its underlying
            // value, for example CtlsMode.Disable into 2.
            sb.Append(Convert.ToInt16(IsVisaDebitEnabled));
            sb.Append(Convert.ToInt16(ContactlessMode));
            sb.Append(Convert.ToInt16(IsPDOLSupported));
            sb.Append(Convert.ToInt16(ValueLinkSupportFlag));
            // This int is appended as is, so a value of 10 or more writes two digits and moves
            // every later digit one place right.
            sb.Append(SoftcardNFCSupportFlagRFU);
            sb.Append(Convert.ToInt16(AmexContactlessMode));
            sb.Append(Convert.ToInt16(IsMobileSupported));
            sb.Append(Convert.ToInt16(USDDebitEmvAidFlags));
            sb.Append(Convert.ToInt16(IsPayPassMobileSupportEnabled));
            sb.Append(RFUBytes);
            return sb.ToString();
        }
    }
}
