/*
 * Creates lane contexts and lists existing lanes or their integer ids; GetLanes may be called with
 * no identifier because it defaults to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Common
{
	public interface ILaneProvider
	{
		Task<ILaneContext> CreateLaneContextAsync(ILaneIdentifier laneIdentifier);

		Task<IEnumerable<ILaneContext>> GetLanes(ILaneIdentifier laneIdentifier = null);

		Task<IEnumerable<int>> GetLaneIds(ILaneIdentifier laneIdentifier);
	}
}
