using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.PinPads;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Common
{
    public class LaneProvider : ILaneProvider
    {
        #region Fields

        private readonly IConfigFactory _configFactory;
        private readonly IPinPadProvider _pinPadProvider;
        private readonly ILaneConfigurationSettingsRetriever _laneConfigurationSettingsRetriever;

        private readonly ConcurrentDictionary<int, ILaneContext> _laneContexts;

        #endregion

        #region Constants

        private const string LaneConfigurationNotFoundExceptionMessage = "Could not find a PIN pad tethered to the lane specified in the request: ";

        #endregion

        #region Constructor

        public LaneProvider(
            IConfigFactory configFactory,
            IPinPadProvider pinPadProvider,
            ILaneLockNotifier laneLockNotifier = null,
            ILaneStatusNotifier laneStatusNotifier = null,
            ILaneConfigurationSettingsRetriever laneConfigurationSettingsRetriever = null)
        {
            _configFactory = configFactory;
            _pinPadProvider = pinPadProvider;
            _laneConfigurationSettingsRetriever = laneConfigurationSettingsRetriever;

            if (laneLockNotifier != null)
            {
                laneLockNotifier.LaneLockChange += LaneLockNotifier_LaneLockChange;
            }

            if (laneStatusNotifier != null)
            {
                laneStatusNotifier.LaneStatusChanged += LaneStatusNotifier_LaneStatusChanged;
            }

            _laneContexts = new ConcurrentDictionary<int, ILaneContext>();
        }

        #endregion

        #region ILaneProvider members
        public async Task<IEnumerable<int>> GetLaneIds(ILaneIdentifier laneIdentifier)
        {
            var lanes = await GetLanes(laneIdentifier).ConfigureAwait(false);
            return lanes.Select(x => x.Config.LaneId);
        }

        public async Task<IEnumerable<ILaneContext>> GetLanes(ILaneIdentifier laneIdentifier)
        {
            var masterConfig = _configFactory.GetMasterConfig();

            List<ILaneContext> lanes = new List<ILaneContext>();
            ILaneContext laneContext;
            foreach (var LaneConfig in masterConfig.Lanes.AllLanes)
            {
                TempLaneIdentifier laneID = new TempLaneIdentifier(LaneConfig.LaneId);
                laneContext = await CreateLaneContextAsync(laneID).ConfigureAwait(false);
                lanes.Add(laneContext);
            }

            return lanes;
        }
        public Task<ILaneContext> CreateLaneContextAsync(ILaneIdentifier laneIdentifier)
        {
            ILaneContext laneContext;

            _laneContexts.TryGetValue(laneIdentifier.LaneId, out laneContext);

            if (!_pinPadProvider.TryGetPinPad(laneIdentifier, out var pinPad))
            {
                if (laneContext != null)
                {
                    _laneContexts.TryRemove(laneIdentifier.LaneId, out laneContext);
                }

                throw new LaneConfigurationNotFoundException($"{LaneConfigurationNotFoundExceptionMessage}{{{laneIdentifier.LaneId.ToString()}}}");
            }

            var merchantConfig = _configFactory.GetMasterConfig();

            laneContext = CreateOrGetLaneContext(laneIdentifier.LaneId);

            // In the cloud the lane's settings come from the lane configuration service.
            var laneConfigurationSettings = EnvironmentUtility.IsCloud()
                ? _laneConfigurationSettingsRetriever.GetLaneConfigurationSettingsAsync(laneIdentifier).ConfigureAwait(false).GetAwaiter().GetResult()
                : new LaneConfigurationSettings();

            laneContext.Initialize(laneIdentifier, merchantConfig, laneConfigurationSettings);

            laneContext.PinPad = pinPad;
            laneContext.PinPad.RequestGuid = string.IsNullOrEmpty(laneIdentifier.RequestId) ? Guid.Empty : Guid.Parse(laneIdentifier.RequestId);
            laneContext.PinPad.CultureInfo = laneContext.Config.Application.CultureInfo;

            if (merchantConfig.Lanes.LaneExists(laneIdentifier.LaneId))
            {
                laneContext.StoreConfiguration.TransactionAmountLimit = merchantConfig.Lanes.GetLane(laneIdentifier.LaneId).Store.TransactionAmountLimit;
            }

            return Task.FromResult(laneContext);
        }

        #endregion

        #region Private Methods

        private ILaneContext CreateOrGetLaneContext(int laneId)
        {
            _laneContexts.TryGetValue(laneId, out var laneContext);

            if (laneContext == null)
            {
                laneContext = new LaneContext();
                _laneContexts.TryAdd(laneId, laneContext);
            }

            return laneContext;
        }

        #endregion

        #region Events

        private void LaneLockNotifier_LaneLockChange(object sender, LaneLockChangeEventArgs e)
        {
            CreateOrGetLaneContext(e.LaneId).LaneStatus = (e.Locked ? LaneStatus.Locked : LaneStatus.Unlocked);
        }

        private void LaneStatusNotifier_LaneStatusChanged(object sender, LaneStatusChangedEventArgs e)
        {
            CreateOrGetLaneContext(e.LaneId).LaneStatus = e.LaneStatus;
        }
        #endregion
    }
}
