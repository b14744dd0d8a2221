/*
 * Looks up lane contexts asynchronously by lane identifier, returning a single lane, a set of
 * lanes, or only their integer ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Common
{
	public interface ILaneContextProvider
	{
		Task<ILaneContext> GetLane(ILaneIdentifier laneIdentfier);

		Task<IEnumerable<ILaneContext>> GetLanes(ILaneIdentifier laneIdentfier);

		Task<IEnumerable<int>> GetLaneIds(ILaneIdentifier laneIdentfier);
	}
}
