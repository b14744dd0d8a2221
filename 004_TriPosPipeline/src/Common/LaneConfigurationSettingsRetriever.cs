using System.Collections.Concurrent;
using System.Threading.Tasks;
using Welsavo.TriPos.LaneConfiguration.Contracts.Interfaces;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Common
{
    /// <summary>
    /// Fetches a lane's settings from the lane configuration service once and keeps them by lane id until the lane's entry is
    /// dropped (the lane locking filter drops it when a request releases the lane).
    /// </summary>
    public class LaneConfigurationSettingsRetriever : ILaneConfigurationSettingsRetriever
    {
        private readonly ILaneConfigurationClient _laneConfigurationClient;
        private readonly ConcurrentDictionary<int, LaneConfigurationSettings> _laneConfigurationSettings = new ConcurrentDictionary<int, LaneConfigurationSettings>();

        public LaneConfigurationSettingsRetriever(ILaneConfigurationClient laneConfigurationClient)
        {
            _laneConfigurationClient = laneConfigurationClient;
        }

        public async Task<LaneConfigurationSettings> GetLaneConfigurationSettingsAsync(ILaneIdentifier laneIdentifier)
        {
            if (_laneConfigurationSettings.TryGetValue(laneIdentifier.LaneId, out var laneConfigurationSettings))
            {
                return laneConfigurationSettings;
            }

            laneConfigurationSettings = await _laneConfigurationClient.GetLaneConfigurationAsync(laneIdentifier).ConfigureAwait(false);
            _laneConfigurationSettings[laneIdentifier.LaneId] = laneConfigurationSettings;
            return laneConfigurationSettings;
        }

        public bool RemoveLaneConfigSettingsFromDictionary(ILaneIdentifier laneIdentifier)
        {
            return _laneConfigurationSettings.TryRemove(laneIdentifier.LaneId, out _);
        }
    }
}
