/*
 * EBT, encrypted EMV format and account type choices, each numbered from 0, so None, Default and
 * Credit are the unset values.
 */
namespace TriPos.Api.ServiceModels
{
    public enum EbtTypeSelection
    {
        None,
        FoodStamp,
        CashBenefit
    }

    public enum EncryptedEmvFormat
    {
        Default,
        Format1,
        Format2,
        Format3
    }

    public enum PaymentAccountType
    {
        Credit,
        Savings,
        Checking,
        /// <summary>
        /// Automated Clearing House
        /// </summary>
        ACH
    }
}
