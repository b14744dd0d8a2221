/*
 * Turns raw CardData into a CardInfo synchronously, with the request id passed as a string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Processes.CardRead
{
    public interface ICardInfoProvider
    {
        CardInfo RetrieveCardInfo(CardData cardData, String requestId);
    }
}
