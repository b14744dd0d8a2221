/*
 * Defines request DTOs for pin-pad prompts, namely a contract signature, typed input and yes/no
 * text, each extending RequestBaseDto, plus the response that pairs a captured signature with the
 * cardholder's pin-pad action.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class RequestContractSignatureDto : RequestBaseDto
    {
        public string Header { get; set; }
        public string SubHeader { get; set; }
        public string Text { get; set; }
    }

    public class InputRequestDto : RequestBaseDto
    {
        public InputPromptType PromptType { get; set; }
        /// <summary>
        /// Nullable, so the format can be left unset while PromptType always has a value.
        /// </summary>
        public InputFormatType? FormatType { get; set; }
    }

    public class YesNoTextRequestDto : RequestBaseDto
    {
        public string Header { get; set; }
        public string SubHeader { get; set; }
        public string Text { get; set; }
    }



    public class RequestContractSignatureResponseDto
    {
        public SignatureDto Signature { get; set; }
        public CardHolderPinpadAction CardHolderPinpadAction { get; set; }
    }
}
