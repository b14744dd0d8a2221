/*
 * Defines the EMV chip steps a device performs: reading card data, supplying the required EMV
 * tags, and continuing and then finalizing the transaction. A language code is kept alongside.
 */
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IChipReader
    {
        LanguageCode LanguageCode { get; set; }
        /// <summary>
        /// Takes signature entry arguments next to its own event arguments, just as
        /// FinalizeTransactionAsync does.
        /// </summary>
        Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);
        Task<CardData> GetCardDataAsync(TransactionType transactionType);
        /// <summary>
        /// amount defaults to 0.00m and goes with isDisplayTransactionAmount.
        /// </summary>
        Task<CardData> GetCardDataAsync(TransactionType transactionType, string CardEntryPrompt, bool isDisplayTransactionAmount, decimal amount = 0.00m);
        Task<TlvCollection> GetRequiredEmvTagsAsync(GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs);
        Task<FinalizedTransactionData> FinalizeTransactionAsync(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);
    }

    public interface IChipReaderCapable
    {
        IChipReader ChipReader { get; set; }
    }
}
