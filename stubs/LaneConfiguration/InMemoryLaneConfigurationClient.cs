// Stand-in for the remote lane configuration service (reached over Service Fabric remoting in the cloud, not to be had
// here): an ILaneConfigurationClient that keeps the lane settings it is given in memory, per account and acceptor,
// for as long as the process runs. Nothing is sent anywhere and nothing is saved.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Shared.Common;
using Welsavo.TriPos.LaneConfiguration.Contracts.Interfaces;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;

namespace LaneConfigurationStub
{
    public class InMemoryLaneConfigurationClient : ILaneConfigurationClient
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, LaneConfigurationSettings>> lanesByAccount =
            new ConcurrentDictionary<string, ConcurrentDictionary<int, LaneConfigurationSettings>>();

        /// <summary>The settings kept for the lane, or null when none were given.</summary>
        public Task<LaneConfigurationSettings> GetLaneConfigurationAsync(ILaneIdentifier laneIdentifier)
        {
            Lanes(laneIdentifier).TryGetValue(laneIdentifier.LaneId, out var settings);
            return Task.FromResult(settings);
        }

        /// <summary>Every lane kept for the identifier's account and acceptor, by lane id.</summary>
        public Task<Dictionary<int, LaneConfigurationSettings>> GetAllLaneConfigurationsAsync(ILaneIdentifier laneIdentifier)
        {
            return Task.FromResult(Lanes(laneIdentifier).ToDictionary(l => l.Key, l => l.Value));
        }

        public Task<LaneConfigurationSettings> AddLaneConfigurationAsync(ILaneIdentifier laneIdentifier, LaneConfigurationSettings laneConfigurationSettings)
        {
            Lanes(laneIdentifier)[laneIdentifier.LaneId] = laneConfigurationSettings;
            return Task.FromResult(laneConfigurationSettings);
        }

        /// <summary>Replaces the lane's settings; a lane that was never added is left out and null is returned.</summary>
        public Task<LaneConfigurationSettings> UpdateLaneConfigurationAsync(ILaneIdentifier laneIdentifier, LaneConfigurationSettings laneConfigurationSettings)
        {
            var lanes = Lanes(laneIdentifier);
            if (!lanes.ContainsKey(laneIdentifier.LaneId))
            {
                return Task.FromResult<LaneConfigurationSettings>(null);
            }

            lanes[laneIdentifier.LaneId] = laneConfigurationSettings;
            return Task.FromResult(laneConfigurationSettings);
        }

        public Task<bool> DeleteLaneConfigurationAsync(ILaneIdentifier laneIdentifier)
        {
            return Task.FromResult(Lanes(laneIdentifier).TryRemove(laneIdentifier.LaneId, out _));
        }

        private ConcurrentDictionary<int, LaneConfigurationSettings> Lanes(ILaneIdentifier laneIdentifier)
        {
            return lanesByAccount.GetOrAdd($"{laneIdentifier.AccountId}/{laneIdentifier.AcceptorId}",
                _ => new ConcurrentDictionary<int, LaneConfigurationSettings>());
        }
    }
}
