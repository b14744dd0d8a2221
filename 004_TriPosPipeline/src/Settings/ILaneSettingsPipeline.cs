/*
 * Higher-level lane settings contract. Its reads mirror ILaneSettingRepository, but add and update
 * merge into Save, which takes the identifier and the new values. ResetPinPadAsync adds an
 * asynchronous pin pad reset with an updateLaneRequest flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Settings
{
    public interface ILaneSettingsPipeline
    {
        bool DeleteLane(ILaneIdentifier laneIdentifier);
        List<LaneSetting> GetIpLanes();
        List<LaneSetting> GetSerialLanes();
        LaneSetting GetLane(ILaneIdentifier laneIdentifier);
        bool Save(ILaneIdentifier laneIdentifier, LaneSetting newValuesForLane);
        Task ResetPinPadAsync(ILaneIdentifier laneIdentifier, bool updateLaneRequest);
    }
}
