/*
 * Holds process-wide mutable static values: payment type, pin pad card input type, postal and
 * security codes, whether cashback is wanted, cashback and tip amounts, and track data. Any code
 * can assign them directly, and ResetValues puts each of the nine fields back to the value its
 * initializer gives.
 */
using TriPos.PinPads.BeginningEvents;
using TriPos.Shared.Logging;

// ReSharper disable once CheckNamespace
namespace TriPos.Shared.Common
{
    /// <summary />
    public static class NullConfig
    {
        /// <summary>
        /// Calling this method will set the static values back to their initial state.
        /// </summary>
        public static void ResetValues()
        {
            Log.Trace("Resetting NullConfig values");

            // Each value here must match its field initializer below; if one changes without the
            // other, a reset would give different values than a fresh process start.
            WantCashback = true;
            PaymentType = PaymentType.Credit;
            PinPadCardInputType = NullPinPadCardInputType.Swiped;
            PostalCode = "85226";
            SecurityCode = "123";
            NotPresentReason = SecurityCodeNotPresentReason.Provided;
            CashbackAmount = 10;
            TipAmount = 5;
            Track2 = "4003000123456781=15125025432198712345";
        }

        /// <summary />
        public static SecurityCodeNotPresentReason NotPresentReason = SecurityCodeNotPresentReason.Provided;

        /// <summary />
        public static PaymentType PaymentType = PaymentType.Credit;

        /// <summary />
        public static NullPinPadCardInputType PinPadCardInputType = NullPinPadCardInputType.Swiped;

        /// <summary />
        public static string PostalCode = "85226";

        /// <summary />
        public static string SecurityCode = "123";

        /// <summary />
        public static bool WantCashback = true;

        /// <summary />
        public static decimal CashbackAmount = 10;

        /// <summary />
        public static decimal TipAmount = 5;

        /// <summary />
        public static string Track2 = "4003000123456781=15125025432198712345";
    }
}
