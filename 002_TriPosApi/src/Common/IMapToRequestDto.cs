/*
 * Maps a request config together with a lane configuration for the pipeline.
 */
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions;

namespace TriPos.Api.Common
{
    public interface IMapToRequestDto
    {
        void RequestConfigToPipeline(IRequestConfiguration requestConfig,
            LaneConfiguration laneConfig);
    }
}
