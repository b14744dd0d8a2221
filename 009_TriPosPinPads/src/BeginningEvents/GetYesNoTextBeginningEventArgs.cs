
namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Asks a yes/no question with a header, a sub-header and a block of text to read.
    /// </summary>
    public class GetYesNoTextBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// The header prompt.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// The sub header prompt.
        /// </summary>
        public string SubHeader { get; set; }

        /// <summary>
        /// Text block to be displayed for viewing.
        /// </summary>
        public string TextBlock { get; set; }

        public GetYesNoTextBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }
    }
}
