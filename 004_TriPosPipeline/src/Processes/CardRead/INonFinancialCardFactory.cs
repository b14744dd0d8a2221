/*
 * Builds a NonFinancialCardDto from CardData and a string request id. The method name states the
 * condition under which it does so.
 */
using System.Diagnostics.CodeAnalysis;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.CardRead
{
    public interface INonFinancialCardFactory
    {
        NonFinancialCardDto CreateIfCardDataIsNotInBinOrIsNonFinancial(CardData cardData, string requestId);
    }
}
