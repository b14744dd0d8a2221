using TriPos.Shared.Common;
using TriPos.Shared.Configuration;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Shared prompt and locale fields for non-beginning events. Unlike BeginningEventArgs, the
    /// codes are not defaulted and stay at their enum zero values.
    /// </summary>
    public class EventBase
    {
        public EventBase()
        {
        }

        /// <summary>
        /// Prompt to display
        /// </summary>
        public string Prompt { get; set; }

        /// <summary>
        /// Optional second or additional prompt after a card has been entered
        /// </summary>
        public string RemoveCardPrompt { get; set; }

        /// <summary>
        /// Part of full refund transaction, prompt to the cardholder to wait while  POS is sending the amount for refund processing.
        /// </summary>
        public string WaitingForAmountPrompt { get; set; }

        /// <summary>
        /// Currency code format to be used
        /// </summary>
        public CurrencyCodeDto CurrencyCode { get; set; }

        /// <summary>
        /// Country code format to be used
        /// </summary>
        public CountryCode CountryCode { get; set; }

        /// <summary>
        /// Language code format to be used
        /// </summary>
        public LanguageCode LanguageCode { get; set; }
    }
}
