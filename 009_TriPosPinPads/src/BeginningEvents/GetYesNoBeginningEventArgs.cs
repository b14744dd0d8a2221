
namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Asks the cardholder a yes/no question, using Prompt from the base class as the first line.
    /// </summary>
    public class GetYesNoBeginningEventArgs : BeginningEventArgs
    {
        public GetYesNoBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }

        /// <summary>
        /// The line 2 prompt, only necessary if a longer prompt is desired.  
        /// Default length of prompt 2 is 17 characters.
        /// </summary>
        public string Prompt2 { get; set; }
    }
}
