using System;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Processes.Administration.Requests
{
    /// <summary>
    /// The base for all Process/Process\<TResponse\> calls that execute the Administration Request.
    /// It has very minimal support at the moment.
    /// </summary>
    public abstract class LaneAdminProcessBase : Transactions.Processes.IProcess<ProcessResponse>
    {
        public abstract ProcessResponse Process();

        /// <summary>
        /// Creates a new admin process base with the specified master config and lane ID.
        /// </summary>
        protected LaneAdminProcessBase(MasterConfig masterConfig, int laneId)
        {
            // Both checks run before any property is set, so a failed construction leaves no
            // partially built object.
            if (masterConfig == null)
                throw new ArgumentNullException("masterConfig", ExceptionMessages.MasterConfigNull);

            // Zero and negative IDs are rejected; the lane ID must be set by the derived process
            // before calling this base.
            if (laneId <= 0)
                throw new ArgumentOutOfRangeException("laneId", ("Lane ID must be greater than zero. Make sure that your process defines a LaneId."));

            MasterConfig = masterConfig;

            // LaneId and MasterConfig have public setters, so these constructor checks do not stop
            // later code from assigning null or zero.
            LaneId = laneId;
        }

        /// <summary>
        /// The affected lane ID
        /// </summary>
        public int LaneId { get; set; }

        /// <summary>
        /// The administration application request
        /// </summary>
        public AdminRequestApplicationSection Application { get; set; }

        /// <summary>
        /// The <see cref="MasterConfig"/> loaded and sent with this request.
        /// </summary>
        public MasterConfig MasterConfig { get; set; }
    }
}
