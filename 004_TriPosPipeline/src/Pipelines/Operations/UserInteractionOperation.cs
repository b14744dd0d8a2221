/*
 * Pipeline step that delegates user interaction to the custom flow and returns its task directly,
 * without awaiting it.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class UserInteractionOperation : Operation<IUserInteractionDto>
    {
        public override Task ExecuteAsync(IUserInteractionDto data)
        {
            return data.CustomFlow.UserInteractAsync();
        }
    }
}
