/*
 * Carries only the lane and request id needed to initialize a pipeline.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IInitializePipelineDto : IRequestId
    {
        ILaneContext Lane { get; set; }
    }
}
