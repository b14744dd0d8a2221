using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.PinPads;
using TriPos.PinPads.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;

namespace TriPos.Pipeline.Common
{
    public class LaneContextProvider : ILaneContextProvider
    {
        #region Fields

        protected readonly IConfigFactory ConfigFactory;
        protected readonly IPinPadProvider PinPadProvider;
        protected readonly ILaneProvider LaneProvider;

        #endregion

        #region Consts
        private const string CouldNotFindAConfiguredPinPad = "Could not find a Configured PIN pad tethered to the lane specified in the request:";
        private const string ThePinPadAssignedToLaneIsNoLongerConnected = "The PIN pad assigned to lane is no longer connected.";
        #endregion

        #region Constructor

        public LaneContextProvider(IConfigFactory configFactory, IPinPadProvider pinPadProvider, ILaneProvider laneProvider)
        {
            ConfigFactory = configFactory;
            PinPadProvider = pinPadProvider;
            LaneProvider = laneProvider;
        }

        #endregion

        #region ILaneContextProvider members

        public virtual async Task<ILaneContext> GetLane(ILaneIdentifier laneIdentifier)
        {
            var laneContext = await LaneProvider.CreateLaneContextAsync(laneIdentifier)
                .ConfigureAwait(false);
            if (laneContext.PinPad.IsConfigured == false)
            {
                throw new LaneConfigurationNotFoundException(CouldNotFindAConfiguredPinPad + "{" + laneIdentifier.LaneId.ToString() + "}");
            }
            if (laneContext.PinPad.IsConnected == false)
            {
                throw new LaneConfigurationNotFoundException(ThePinPadAssignedToLaneIsNoLongerConnected + "{" + laneIdentifier.LaneId.ToString() + "}");
            }

            return laneContext;
        }

        /// <summary>
        /// Returns laneIds in configuration of LaneProvider
        /// </summary>
        public Task<IEnumerable<int>> GetLaneIds(ILaneIdentifier laneIdentifier)
        {
            return LaneProvider.GetLaneIds(laneIdentifier);
        }

        /// <summary>
        /// Returns lanes in configuration of LaneProvider
        /// </summary>
        public Task<IEnumerable<ILaneContext>> GetLanes(ILaneIdentifier laneIdentifier)
        {
            return LaneProvider.GetLanes(laneIdentifier);
        }

        #endregion
    }
}
