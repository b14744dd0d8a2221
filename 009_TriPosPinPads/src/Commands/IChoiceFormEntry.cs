/*
 * Adds choice prompts to form entry: a pick from a string array, yes/no, amount confirmation, and
 * a currency-conversion prompt.
 */
using System.Threading.Tasks;
using TriPos.PinPads.Ingenico;

namespace TriPos.PinPads.Commands
{
    public interface IChoiceFormEntry : IFormEntry
    {
        /// <summary>
        /// maximumChoices is passed with the choices array, and the result is an int choice.
        /// </summary>
        Task<int> GetChoiceAsync(string prompt, string[] choices, int maximumChoices);

        Task<bool> GetYesNoAsync(string prompt);
        Task<bool> GetConfirmAmountAsync(string prompt, decimal totalAmount);
        Task<int> GetYesNoDCCAsync(string prompt, string conversionRate, string[] currencyCodes, string[] currencyAmount, string markUp);
    }
}
