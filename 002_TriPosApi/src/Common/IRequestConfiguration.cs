/*
 * Request config that takes lane values for fields it leaves null and writes itself into pipeline
 * transaction data.
 */
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions;

namespace TriPos.Api.Common
{
    public interface IRequestConfiguration
    {
        void OverwriteRequestConfigWithLaneConfigIfNull(TriPos.Pipeline.Common.LaneConfiguration laneConfig);

        void MapToPipelineDataStructure(ITransactionData transactionData);
    }
}
