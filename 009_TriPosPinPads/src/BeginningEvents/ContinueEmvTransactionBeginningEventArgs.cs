using TriPos.Shared.Common;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Notifies the PED that an online authorization follows and is the response from the that authorization.
    /// </summary>
    public class ContinueEmvTransactionBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// Both amounts default to 0, which is the value when the optional amounts are not
        /// supplied.
        /// </summary>
        public ContinueEmvTransactionBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }

        /// <summary>
        /// Total amount of the transaction including amounts other than the amount field. 
        /// Optional
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Additional amounts that are part of the transaction for a given applications (i.e. cashback) that aren't included in the amount. 
        /// Optional. This is stored in field 9F04, contains the cash back amount.
        /// </summary>
        public decimal OtherAmount { get; set; }

        /// <summary>
        /// Software should force the harddware device to go online regardless of its determination of online/offline.  
        /// Generally, it is not advised to enable this unless instructed by the card brand.  
        /// Optional. Default is false.
        /// </summary>
        public bool ForceOnline { get; set; }

        /// <summary>
        /// List of the tags needed from the terminal at the end of the transaction.
        /// Optional.
        /// </summary>
        public EmvTag[] RequestedTags { get; set; }
    }
}
