using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Marks a request that can carry cashback. RequestedCashbackAmount should be non-zero when
    /// CashbackOptions is Required, per the documented contract.
    /// </summary>
    public interface ICashbackCapableDto
    {
        /// <summary>
        /// "This flag indicates if Cashback is allowed."
        /// </summary>
        bool IsCashbackAllowed { get; }

        /// <summary>
        /// "This attribute indicates a dollar amount of cash that has been provided to the buyer
        /// during the completion of a dedit or EBT transaction.
        ///
        ///Applicable for dedit transactions.For EBT transactions not applicable.
        ///"
        /// </summary>
        decimal CashbackAmount { get; set; }

        /// <summary>
        ///"Indicates if Cashback is required, allowed or forbidden. If omitted the default value is 'allowed', unless the
        ///terminal has been configured to never allow Cashback, or the terminal is configured to ask the cardholder if
        ///they wish to utilize Cashback."
        /// </summary>
        CashbackOptionsDto CashbackOptions { get; set; }

        /// <summary>
        ///"Indicates the dollar amount of cashback requested, provide a non-zero amount when the 'CashbackOptions'
        ///attribute is Required. Specify the requested cashback amount as reported by the cardholder."
        /// </summary>
        decimal RequestedCashbackAmount { get; set; }
    }
}
