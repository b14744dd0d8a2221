namespace TriPos.Shared.Models
{
    /// <summary>
    /// Request to show a selection prompt on the pin pad; the answer comes back as a
    /// SelectionResponseDto index. Lane, account and request identity come from RequestBaseDto.
    /// </summary>
    public class PinPadSelectionRequestDto : RequestBaseDto
    {
        /// <summary>
        /// Any text to be displayed above the MultiLineText
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Primary text to be displayed in conjunction with the Options
        /// </summary>
        public string MultiLineText { get; set; }
        /// <summary>
        /// A comma delimited list of option text
        /// </summary>
        public string Options { get; set; }
        /// <summary>
        /// If set to true then display the MultiLineText/Options then return Timeout
        /// </summary>
        public bool DisplayTimedMessage { get; set; }
    }
}
