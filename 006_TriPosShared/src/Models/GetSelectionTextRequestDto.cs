/*
 * Asks for a selection using a header, subheader and text, with the options as one pipe-delimited
 * string. SplitOptions turns "1|2|3" into three entries and a null string into none.
 */
namespace TriPos.Shared.Models
{
    public class GetSelectionTextRequestDto : RequestBaseDto
    {
        public string Header { get; set; }
        public string SubHeader { get; set; }
        public string Text { get; set; }
        public string Options { get; set; }
        /// <summary>
        /// Pipe delimited
        /// <para>1|2|3</para>
        /// </summary>
        public string[] SplitOptions => Options?.Split('|') ?? new string[0];
    }
}
