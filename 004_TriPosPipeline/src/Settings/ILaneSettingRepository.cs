/*
 * Persistence contract for lane settings: add, update, delete and fetch by ILaneIdentifier, plus
 * separate serial and IP lane lists. Each mutation returns a bool outcome.
 */
using System.Collections.Generic;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Settings
{
    public interface ILaneSettingRepository
    {
         bool AddLane(LaneSetting request);

         bool DeleteLane(ILaneIdentifier laneIdentifier);

         bool UpdateLane(LaneSetting laneSetting);

         LaneSetting GetLane(ILaneIdentifier laneIdentifier);

         List<LaneSetting> GetSerialLanes();

         List<LaneSetting> GetIpLanes();
    }
}
