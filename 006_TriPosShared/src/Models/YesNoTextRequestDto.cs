/*
 * Request carrying header, subheader and body text strings, with no logic.
 */
namespace TriPos.Shared.Models
{
    public class YesNoTextRequestDto : RequestBaseDto
    {
        public string Header { get; set; }
        public string SubHeader { get; set; }
        public string Text { get; set; }
    }
}
