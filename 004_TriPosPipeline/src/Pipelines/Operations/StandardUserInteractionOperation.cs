/*
 * Pipeline step that hands standard user interaction wholly to the custom flow and returns that
 * task without awaiting it.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class StandardUserInteractionOperation : Operation<IStandardUserInteractionDto>
    {
        public override Task ExecuteAsync(IStandardUserInteractionDto data)
        {
            return data.CustomFlow.StandardUserInteractAsync();
        }
    }
}
