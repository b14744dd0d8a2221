/*
 * Reads card data asynchronously from the pin pad of the identified lane, excluding the given
 * entry methods for the given transaction type. isCreditOnly defaults to false.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Processes.CardRead {
    public interface ICardDataProvider {
        Task<CardData> GetCardDataFromPinPadAsync(ILaneIdentifier laneIdentifier,
            CardDataEntryMethods disallowedEntryMethods, TransactionType transactionType, 
            bool isCreditOnly = false, string isCscSupported = "");
    }
}
