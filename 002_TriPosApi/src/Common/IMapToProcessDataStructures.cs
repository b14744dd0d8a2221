/*
 * Maps request-level config together with a lane's configuration into the transaction data the
 * pipeline consumes. The lane parameter is fully qualified so that it names the pipeline's
 * LaneConfiguration type.
 */
using AutoMapper;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Messaging;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.TransactionProcessors;

namespace TriPos.Api.Common
{
    public interface IMapToProcessDataStructures
    {
        void RequestConfigToPipeline(IRequestConfiguration requestConfig,
            TriPos.Pipeline.Common.LaneConfiguration laneConfiguration,
            ITransactionData transactionData);
    }
}
