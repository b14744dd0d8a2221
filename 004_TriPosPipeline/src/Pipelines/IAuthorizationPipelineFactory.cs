/*
 * Creates an authorization transaction pipeline, typed by its initialize and data DTOs, for the
 * given lane.
 */
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;

namespace TriPos.Pipeline.Pipelines
{
	public interface IAuthorizationPipelineFactory
	{
		TransactionPipelineBase<AuthorizationInitializeDto, AuthorizationTransactionPipelineDto> Create(ILaneContext laneContext);
	}
}
