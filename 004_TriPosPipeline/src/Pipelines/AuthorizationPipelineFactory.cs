/*
 * Hands out the single AuthorizationPipeline injected at construction. Create ignores the lane
 * context and returns that same instance on every call, so all callers share one pipeline object
 * and its state.
 */
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;

namespace TriPos.Pipeline.Pipelines
{
    public class AuthorizationPipelineFactory : IAuthorizationPipelineFactory
    {
        private AuthorizationPipeline _authorizationPipeline;

        public AuthorizationPipelineFactory(AuthorizationPipeline authorizationPipeline)
        {
            _authorizationPipeline = authorizationPipeline;
        }

        public TransactionPipelineBase<AuthorizationInitializeDto, AuthorizationTransactionPipelineDto> Create(ILaneContext laneContext)
        {
            return _authorizationPipeline;
        }
    }
}
