/*
 * Applies the lane configuration to the request configuration in place, with nothing mapped
 * onward.
 */
using TriPos.Pipeline.Common;

namespace TriPos.Api.Common
{
    public class MapToRequestDto : IMapToRequestDto
    {
        public void RequestConfigToPipeline(IRequestConfiguration requestConfig, LaneConfiguration laneConfig)
        {
            requestConfig.OverwriteRequestConfigWithLaneConfigIfNull(laneConfig);
        }
    }
}
