/*
 * Defines card reading for a device: two ways to start card data entry, checks for an inserted
 * card, and waits for the card's removal. Flags switch EMV, keyed entry and removal waiting, and
 * ICardReaderCapable exposes such a reader.
 */
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface ICardReader
    {
        bool IsEmvEnabled { get; set; }
        bool IsKeyedEntryEnabled { get; set; }
        bool WaitForCardToBeRemoved { get; set; }
        Task<CardData> GetCardDataAsync(TransactionType transactionType, CardDataEntryMethods allowedEntryMethods);
        Task<CardData> GetCardDataAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs);
        Task<bool> IsCardInsertedAsync();
        Task<bool> RemoveCardAsync();
        Task<bool> CheckIfACardIsInsertedAsync();
        Task<bool> WaitToRemoveCardAsync();
        Task<bool> WaitForCardToBeRemovedAsync(int timeout, bool beep = true);
    }

    public interface ICardReaderCapable
    {
        ICardReader CardReader { get; set; }
    }
}
