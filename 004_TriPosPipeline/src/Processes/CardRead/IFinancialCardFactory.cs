/*
 * Builds a FinancialCardDto from CardData synchronously. Its request id is a string, whereas
 * IBinManager uses a Guid.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.CardRead {
    public interface IFinancialCardFactory {
        FinancialCardDto Create(CardData cardData, String requestId);
    }
}
