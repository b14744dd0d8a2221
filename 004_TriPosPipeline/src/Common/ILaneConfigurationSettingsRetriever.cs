/*
 * Retrieves a lane's configuration settings asynchronously by identifier and lets a caller drop
 * that lane's stored settings, reporting success as a bool.
 */
using System.Threading.Tasks;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Common
{
    public interface ILaneConfigurationSettingsRetriever
    {
        Task<LaneConfigurationSettings> GetLaneConfigurationSettingsAsync(ILaneIdentifier laneIdentifier);
        bool RemoveLaneConfigSettingsFromDictionary(ILaneIdentifier laneIdentifier);
    }
}
