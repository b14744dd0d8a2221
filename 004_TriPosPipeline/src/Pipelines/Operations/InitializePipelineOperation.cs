/*
 * Marks the start of pipeline processing: it logs the host-request initialization message, sets
 * the lane status to Pipeline and returns an already-completed task.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Resources;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class InitializePipelineOperation : Operation<IInitializePipelineDto>
    {
        public override Task ExecuteAsync(IInitializePipelineDto data)
        {
            Log.Debug(TransactionProcessMessages.InitializingHostRequest, data);

            data.Lane.LaneStatus = LaneStatus.Pipeline;
            return Task.FromResult(0);
        }
    }
}
