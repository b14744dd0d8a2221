/*
 * Creates a card sale pipeline for a lane, with tips allowed or not.
 */
using TriPos.Pipeline.Common;

namespace TriPos.Pipeline.Pipelines
{
	public interface ISalePipelineFactory
	{
		CardSalePipelineBase Create(ILaneContext laneContext, bool isTipAllowed);
	}
}
