
namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Returns a single selection from a list of options.  
    /// If the parameter is numeric, PIN entry will be prompted
    /// </summary>
    public class GetSelectionBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// Prompts and Selections are both arrays and are null until set.
        /// </summary>
        public GetSelectionBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
        }

        public string[] Prompts { get; set; }

        public string[] Selections { get; set; }
    }
}
