
namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Used for Dynamic Currency Conversion 
    /// </summary>
    public class GetDCCConfirmationBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// Offered foreign amounts are carried as parallel arrays. CurrencyCodes[i] is expected to
        /// pair with TranasctionAmount[i], so both need the same length.
        /// </summary>
        public GetDCCConfirmationBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
        }
        /// <summary>
        /// Cash in USD
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Debt currency Names .  Posible :  0840 ,0978
        /// </summary>
        public string[] CurrencyCodes { get; set; }

        /// <summary>
        /// Transaction Amount Converted in to currency debit using  exchange rate .
        /// </summary>
        public string[] TranasctionAmount { get; set; }

        /// <summary>
        /// The conversation rate of currency. example :USD to Euro : 0.1277  
        /// </summary>
        public string ConversionRate { get; set; }

        /// <summary>
        /// Fixed percentage of markup to be applied on the conversion rate. example "2.55" 
        /// </summary>
        public string MarkUp { get; set; }

        /// <summary>
        /// Extra data for the null pin pad. It stays null for real devices unless set.
        /// </summary>
        public NullPinPadGetTotalConfirmationBeginningEventArgs NullPinPadGetTotalConfirmationBeginningEventArgs { get; set; }
        public string Model { get; set; }
    }
}
