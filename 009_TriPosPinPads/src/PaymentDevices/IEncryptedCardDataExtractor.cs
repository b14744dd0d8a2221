/*
 * Takes CardData and asynchronously returns a CardData result, as the step that extracts encrypted
 * card data.
 */
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IEncryptedCardDataExtractor
    {
        Task<CardData> GetEncryptedCardDataAsync(CardData cardData);
    }
}
