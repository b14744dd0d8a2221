using System;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// No member is zero, so a default-initialised value matches no program.
    /// </summary>
    public enum GiftCardProgram
    {
        /// <summary>
        /// Original Gift Card, tendered as payment via the Payment API before activation. This only verifies that the SAF
        /// bit is set to true for entitlement. Then payment request will fail unless gift card is activated first with
        /// an Activation request.
        /// </summary>
        OriginalGiftCard = 1,

        /// <summary>
        /// Promotional Gift card, tendered as payment via the Payment API, the purchased value will automatically be
        /// activated as part of the payment request.
        /// </summary>
        PromotionalGiftCard = 2,

        /// <summary>
        /// Original Combo Card, tendered as payment via the Payment API before activation. This only verifies that the SAF
        /// bit is set to true for entitlement. Then payment request will fail unless gift card is activated first with
        /// an Activation request. Depending upon the BIN, this card may also have LPR enabled.
        /// </summary>
        OriginalComboCard = 3,

        /// <summary>
        /// (AutoRewardsLPRCard) depending upon the BIN. Loyalty card LPR, The loyalty card is automatically activated with the LPR program and cannot
        /// have a value purchased on it.  This only verifies that the ESE/3P bit is set to true.
        /// </summary>
        AutoRewardsLPRCard = 4,

        /// <summary>
        /// Original Loyalty Card (Manual Reward)
        /// Loyalty card LPR, The loyalty card must be activated first and points may be redeemed.
        /// </summary>
        OriginalLoyaltyCard = 5
    }

    /// <summary>
    /// Type of Giftcard program.
    /// </summary>
    public enum GiftProgramTypes
    {
        /// <summary>
        /// Lower-case names are kept as written; they serialise and parse as written.
        /// </summary>
        gift,         // Gift Card - = Stored Value Card --->Keyed entered, Swipe. await balance result, return balance result.. Redeemed
        loyalty,      // LPR Card - = Pull IN Host, save it in LiteDB -->Swipe. return balance result with "Earned". Not Redeem able.

        SVDirect,
    }
}
