/*
 * Builds the XGCD command for manual card entry. The fields are the PAN prompt, the minimum and
 * maximum PAN digits, the PAN option bits, the expiry prompt and the expiry option bits, and
 * optionally the CVV prompt and CVV option bits. Each group of booleans is packed into one flag
 * byte, written as decimal text. Validate requires both the PAN and expiry prompts. The CVV pair
 * is sent only when a CVV prompt is given.
 */
using System;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class GetManualCardDataRequest : RequestHasResponseBase<GetManualCardDataResponse>
    {
        private const string Command = "XGCD";

        public string PanEntryPromptString { get; set; }

        /// <summary>
        /// The defaults bound PAN length to 13 through 19 digits. Validate does not compare the two
        /// values, so a minimum above the maximum still passes.
        /// </summary>
        public short MinPanDigits { get; set; } = 13;
        public short MaxPanDigits { get; set; } = 19;

        public string ExpiryPromptString { get; set; }

        public string CvvPromptString { get; set; }

        public bool IsPanNotMasked { get; set; }
        public bool IsRightToLeftEntry { get; set; }
        public bool DoesNotPromptPan { get; set; }

        public bool IsExpiryNotMasked { get; set; }
        public bool IsExpiryMandatory { get; set; }
        public bool DoesNotPromptExpiry { get; set; }
        public bool DoesNotValideExpiry { get; set; }

        public bool IsCvvNotMasked { get; set; }
        public bool IsMandatoryForEcr { get; set; }
        public bool DoesNotPromptCvv { get; set; }

        public override byte[] CreateRequest()
        {
            // PAN bits are 1 for IsPanNotMasked, 2 for IsRightToLeftEntry and 4 for
            // DoesNotPromptPan. With the first and third set, the byte is 1|4 = 5.
            var panOptionBits = (byte)0;

            if (IsPanNotMasked)
            {
                panOptionBits |= 0b00000001;
            }
            if (IsRightToLeftEntry)
            {
                panOptionBits |= 0b00000010;
            }
            if (DoesNotPromptPan)
            {
                panOptionBits |= 0b00000100;
            }

            // Expiry bits are 1 for IsExpiryNotMasked, 2 for IsExpiryMandatory, 4 for
            // DoesNotPromptExpiry and 8 for DoesNotValideExpiry. All four set gives 15.
            var expiryOptionBits = (byte)0;

            if (IsExpiryNotMasked)
            {
                expiryOptionBits |= 0b00000001;
            }

            if (IsExpiryMandatory)
            {
                expiryOptionBits |= 0b00000010;
            }

            if (DoesNotPromptExpiry)
            {
                expiryOptionBits |= 0b00000100;
            }

            if (DoesNotValideExpiry)
            {
                expiryOptionBits |= 0b00001000;
            }

            // CVV bits are 1 for IsCvvNotMasked, 2 for IsMandatoryForEcr and 4 for
            // DoesNotPromptCvv. They are always computed but only sent when CvvPromptString is
            // non-empty.
            var cvvOptionBits = (byte)0;

            if (IsCvvNotMasked)
            {
                cvvOptionBits |= 0b00000001;
            }

            if (IsMandatoryForEcr)
            {
                cvvOptionBits |= 0b00000010;
            }

            if (DoesNotPromptCvv)
            {
                cvvOptionBits |= 0b00000100;
            }

            var builder = new StringBuilder();
            builder.Append(Command);
            builder.Append(PinPadTransport.StringFs);
            builder.Append(PanEntryPromptString);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(MinPanDigits);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(MaxPanDigits);

            builder.Append(PinPadTransport.StringFs);
            // Append(byte) writes decimal digits, not a raw byte. A value of 5 becomes the
            // character '5', and 15 becomes "15".
            builder.Append(panOptionBits);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(ExpiryPromptString);

            builder.Append(PinPadTransport.StringFs);
            builder.Append(expiryOptionBits);

            // Without a CVV prompt the message ends at the expiry bits, with no trailing
            // separator. Any CVV flags that were set are then not sent.
            if (!String.IsNullOrEmpty(CvvPromptString))
            {
                builder.Append(PinPadTransport.StringFs);
                builder.Append(CvvPromptString);

                builder.Append(PinPadTransport.StringFs);
                builder.Append(cvvOptionBits);
            }

            return Encoding.ASCII.GetBytes(builder.ToString());
        }

        public override bool Validate()
        {
            return !String.IsNullOrEmpty(PanEntryPromptString) && !String.IsNullOrEmpty(ExpiryPromptString);
        }

        public override GetManualCardDataResponse CreateTypeResponse()
        {
            return new GetManualCardDataResponse();
        }
    }
}
