
namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Prompts the cardholder with a question of which items to select.  
    /// The Link prompts one question at a time, but will consolidate multiple 
    /// selections in the response. PIN entry is then prompted when the prompt expects a numeric input (Numeric tag)
    /// </summary>
    public class GetMultiSelectionBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// Prompts is a single string, while Selections is an array. Header and SubHeader are
        /// optional titles.
        /// </summary>
        public GetMultiSelectionBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }

        public string Prompts { get; set; }
        public string[] Selections { get; set; }
        public string Header { get; set; }
        public string SubHeader { get; set; }
    }
}
