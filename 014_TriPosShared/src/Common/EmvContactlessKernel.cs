/*
 * Has eleven values numbered 0 to 10. Two carry System.ComponentModel Description attributes whose
 * text differs from the member name.
 */
using System.ComponentModel;
namespace TriPos.Shared.Common
{
    public enum EmvContactlessKernel
    {
        AmericanExpress,
        Discover,
        GoogleWallet,
        Interac,
        Jcb,
        MasterCard,
        Visa,

        [Description("VISA")]
        VisaDebit,

        Amex,

        [Description("UNIONPAY")]
        Cup,
        USMaestro
    }
}
