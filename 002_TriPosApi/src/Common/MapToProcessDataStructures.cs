/*
 * Applies the lane configuration to the request configuration, then maps the request configuration
 * into the transaction data. The mapping therefore sees whatever the first step changed.
 */
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions;

namespace TriPos.Api.Common
{
    public class MapToProcessDataStructures : IMapToProcessDataStructures
    {
        public void RequestConfigToPipeline(IRequestConfiguration requestConfig, LaneConfiguration laneConfiguration, ITransactionData transactionData)
        {
            requestConfig.OverwriteRequestConfigWithLaneConfigIfNull(laneConfiguration);
            requestConfig.MapToPipelineDataStructure(transactionData);
        }
    }
}
