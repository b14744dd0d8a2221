/*
 * Defines customer choices made on the device: confirming a total, picking a payment type, and
 * choosing from a selection that returns an int. IChoiceInputCapable exposes this input.
 */
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IChoiceInput
    {
        Task<bool> GetTotalConfirmationAsync(string prompt, decimal amount, LanguageCode languageCode, int timeout);
        Task<PaymentType> GetPaymentTypeSelectionAsync(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs);
        Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs getSelectionBeginningEventArgs);
    }

    public interface IChoiceInputCapable
    {
        IChoiceInput ChoiceInput { get; set; }
    }
}
