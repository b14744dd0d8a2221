/*
 * Exposes one query that reports which card entry methods a lane allows.
 */
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Common
{
	public interface IConfigurationDigest
	{
		CardDataEntryMethods GetAllowedEntryMethods(ILaneContext laneContext);
	}
}
