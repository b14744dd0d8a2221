/*
 * Validates a requested lane change against the lane list in the master configuration, then hands
 * the create, rename or update to the lane repository. Save reloads the master configuration into
 * a field first, and every validation and save helper reads that field, so those helpers are only
 * meaningful during a Save. A rename is done as a delete of the old lane followed by an add of the
 * new values. Reads and deletes go straight to the repository, and a pin pad reset is forwarded to
 * the connection pool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Settings
{
    public class LaneSettingsPipeline : ILaneSettingsPipeline
    {
        private readonly IConfigFactory configFactory;
        private readonly ILaneSettingRepository laneSettingRepository;
        private readonly IPinPadConnectionPool pinPadConnectionPool;
        /// <summary>
        /// Loaded at the start of each Save and read by all the private helpers; it holds whatever
        /// the most recent Save loaded.
        /// </summary>
        private MasterConfig masterConfig;

        public LaneSettingsPipeline(IConfigFactory configFactory, ILaneSettingRepository laneSettingRepository, IPinPadConnectionPool pinPadConnectionPool)
        {
            // Only these two dependencies are null-checked; pinPadConnectionPool is first used in
            // ResetPinPadAsync.
            configFactory.ThrowIfArgIsNull("configFactory");
            laneSettingRepository.ThrowIfArgIsNull("laneSettingRepository");

            this.configFactory = configFactory;
            this.laneSettingRepository = laneSettingRepository;
            this.pinPadConnectionPool = pinPadConnectionPool;
        }

        public bool Save(ILaneIdentifier laneIdentifier, LaneSetting newValuesForLane)
        {
            masterConfig = configFactory.GetMasterConfig();
            // The lane being edited is laneIdentifier.LaneId, and newValuesForLane.LaneId is the
            // id the lane should end up with. For example, 5 to 7 is rejected if lane 5 does not
            // exist or lane 7 already exists.
            if (LaneDataIsInvalid(laneIdentifier.LaneId, newValuesForLane))
            {
                return false;
            }

            // Short-circuit evaluation runs at most one write. Tracing it: 5 to 5 with lane 5
            // absent creates the lane; 5 to 7 with 5 present renames it; 5 to 5 with 5 present
            // updates it.
            return CreateIfNewLane(laneIdentifier, newValuesForLane)
                   || UpdateIfLaneExistsAndLaneIdChanged(laneIdentifier, newValuesForLane)
                   || UpdateIfLaneExists(newValuesForLane);
        }
        
        /// <summary>
        /// Checks if the lane info provided for the save is valid.
        /// </summary>
        private bool LaneDataIsInvalid(int laneId, LaneSetting newValuesForLane)
        {
            return TryingToReplaceALaneThatDoesntExist(laneId, newValuesForLane) ||
                   TryingToReplaceAnExistingLane(laneId, newValuesForLane);
        }

        /// <summary>
        /// If the request comes in with an id of a lane that doesn't exist and wasn't updated, it is invalid. 
        /// </summary>
        private bool TryingToReplaceALaneThatDoesntExist(int laneId, LaneSetting newValuesForLane)
        {
            // An unknown source id is only allowed when the ids match, which is the create case.
            return !masterConfig.Lanes.LaneExists(laneId) && !(laneId == newValuesForLane.LaneId);
        }

        /// <summary>
        /// If the request comes in trying to update a lane to one that already exists, it is invalid.
        /// </summary>
        private bool TryingToReplaceAnExistingLane(int laneId, LaneSetting newValuesForLane)
        {
            // A rename may not land on an id that is already taken; saving a lane under its own id
            // is still allowed.
            return masterConfig.Lanes.LaneExists(newValuesForLane.LaneId) && !(laneId == newValuesForLane.LaneId);
        }

        private bool CreateIfNewLane(ILaneIdentifier laneIdentifier, LaneSetting newValuesForLane)
        {
            // Creation needs an absent lane whose id is unchanged; any other case falls through to
            // the next branch in Save.
            if (masterConfig.Lanes.LaneExists(laneIdentifier.LaneId) || laneIdentifier.LaneId != newValuesForLane.LaneId)
            {
                return false;
            }

            AddLane(newValuesForLane);
            return true;
        }

        private void AddLane(LaneSetting newLane)
        {
            laneSettingRepository.AddLane(newLane);
        }

        private bool UpdateIfLaneExistsAndLaneIdChanged(ILaneIdentifier laneIdentifier, LaneSetting newValuesForLane)
        {
            // Runs only when an existing lane gets a different id.
            if (!masterConfig.Lanes.LaneExists(laneIdentifier.LaneId) || laneIdentifier.LaneId == newValuesForLane.LaneId)
            {
                return false;
            }

            // DeleteLane's result is not checked here, so AddLane runs and true is returned
            // whatever the delete reports.
            DeleteLane(laneIdentifier);
            AddLane(newValuesForLane);
            return true;
        }

        private bool UpdateIfLaneExists(LaneSetting newValuesForLane)
        {
            var updated = false;
            // After validation, reaching here with an existing id means the ids match. The outcome
            // is whatever the repository reports.
            if (masterConfig.Lanes.LaneExists(newValuesForLane.LaneId))
            {
                updated = laneSettingRepository.UpdateLane(newValuesForLane);
            }
            return updated;
        }

        public LaneSetting GetLane(ILaneIdentifier laneIdentifier)
        {
            return laneSettingRepository.GetLane(laneIdentifier);
        }

        public List<LaneSetting> GetSerialLanes()
        {
            return laneSettingRepository.GetSerialLanes();
        }

        public List<LaneSetting> GetIpLanes()
        {
            return laneSettingRepository.GetIpLanes();
        }

        public bool DeleteLane(ILaneIdentifier laneIdentifier)
        {
            var deleted = false;

            try
            {
                // Any exception from the repository is logged and turned into a false result
                // rather than propagated.
                deleted = laneSettingRepository.DeleteLane(laneIdentifier);
            }
            catch (Exception ex)
            {
                // The cast assumes the lane identifier also implements IRequestId.
                Log.Error("LaneSettingsPipeline: Failed to delete lane.", ex, (IRequestId)laneIdentifier);
            }

            return deleted;
        }

        public Task ResetPinPadAsync(ILaneIdentifier laneIdentifier, bool updateLaneRequest)
        {
            // Returns the pool's task without awaiting it, so the caller observes any failure.
            return pinPadConnectionPool.UpdatePinPadAndGotoIdleAsync(laneIdentifier.LaneId, updateLaneRequest);
        }
    }
}
