/*
 * Publishes a LaneStatusChanged event that subscribers use to follow changes in a lane's status.
 */
using System;

namespace TriPos.Pipeline.Common
{
	public interface ILaneStatusNotifier
	{
		event EventHandler<LaneStatusChangedEventArgs> LaneStatusChanged;
	}
}
