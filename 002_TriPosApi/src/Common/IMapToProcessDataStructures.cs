using AutoMapper;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Data;
using TriPos.Pipeline.Data.RequestStructures.RequestHeader;
using TriPos.Pipeline.Helpers;
using TriPos.Pipeline.Messaging;
using TriPos.Pipeline.Messaging.Verifone;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.TransactionProcessors;
using TriPos.PinPads.Verifone;
using TriPos.PinPads.Verifone.Helpers;
using TriPos.PinPads.Verifone.RequestOptions;

namespace TriPos.Api.Common
{
    /// <summary>
    /// Copies per-request configuration into the pipeline's lane configuration and transaction data
    /// before processing.
    /// </summary>
    public interface IMapToProcessDataStructures
    {
        void RequestConfigToPipeline(IRequestConfiguration requestConfig,
            TriPos.Pipeline.Common.LaneConfiguration laneConfiguration,
            ITransactionData transactionData);
    }
}
