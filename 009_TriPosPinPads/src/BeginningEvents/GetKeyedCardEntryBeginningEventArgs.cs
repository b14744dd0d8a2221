namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Allows the PED to prompt for a final card entry.  
    /// It is expected that a transaction has already been started with the GetCardEntryBeginningEventArgs before using this event.  
    /// This event eliminates issues if the cardholder punches in a valid card number that doesn't match the track 1 or 2 data. 
    /// This event allows keyed entry and prompts for card data.
    /// </summary>
    public class GetKeyedCardEntryBeginningEventArgs : GetCardEntryBeginningEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="action">BeginningEventAction</param>
        public GetKeyedCardEntryBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }

        /// <summary>
        /// Prompts for the separate keyed fields. They are null unless the caller sets them.
        /// </summary>
        public string ExpirationDatePrompt { get; set; }
        public string SecurityCodePrompt { get; set; }
        public string KeyedPrompt { get; set; }
    }
}
