/*
 * Builds a Z62. PIN entry request as one ASCII string in separator-delimited groups: the account
 * number; the two-digit minimum and maximum PIN lengths, null-PIN flag and first prompt; the
 * second prompt; the after-entry prompt; and a final 0 or 1 for credit conversion. Validate checks
 * the fields that must be present before the request is built.
 */
using System;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.Xpi
{
    public class GetPinExRequest : RequestBase
    {
        private const string Command = "Z62.";

        public string AccountNumber { get; set; }
        public int MinPINLength { get; set; }
        public int MaxPINLength { get; set; }

        /// <summary>
        /// Y=includes null option N=does not include null option.
        /// </summary>
        public char NullPINFlag { get; set; }

        public string Prompt1 { get; set; }
        public string Prompt2 { get; set; }
        public string PromptAfterPINEntry { get; set; }
        public bool IsCreditConversion { get; set; }

        public override byte[] CreateRequest()
        {
            var sb = new StringBuilder();
            sb.Append(Command);
            sb.Append(AccountNumber);
            sb.Append(PinPadTransport.StringFs);

            // D2 pads to two digits, so 4 becomes "04"; a value of 100 or more would take three
            // digits and shift the rest of the group.
            sb.Append(MinPINLength.ToString("D2"));
            sb.Append(MaxPINLength.ToString("D2"));
            sb.Append(NullPINFlag);
            sb.Append(Prompt1);
            sb.Append(PinPadTransport.StringFs);

            if (!Prompt2.IsNullorWhitespace())
            {
                sb.Append(Prompt2);
            }
            // The separators after the optional prompts are written in every case, so an absent
            // prompt leaves an empty field instead of moving later fields.
            sb.Append(PinPadTransport.StringFs);
            if (!Prompt2.IsNullorWhitespace())
            {
                sb.Append(PromptAfterPINEntry);
            }
            sb.Append(PinPadTransport.StringFs);
            // Convert.ToInt16 on a bool gives 1 or 0, appended as a single digit.
            sb.Append(Convert.ToInt16(IsCreditConversion));

            return sb.ToASCIIBytes();
        }

        public override bool Validate()
        {
            // The flag test ignores case, but CreateRequest writes NullPINFlag exactly as set, so
            // a lowercase 'y' passes and is sent lowercase.
            return !AccountNumber.IsNullorWhitespace()
                && MinPINLength > 0
                && MaxPINLength > 0
                && !Prompt1.IsNullorWhitespace()
                && (char.ToUpper(NullPINFlag) == 'Y' || char.ToUpper(NullPINFlag) == 'N');
        }
    }
}
