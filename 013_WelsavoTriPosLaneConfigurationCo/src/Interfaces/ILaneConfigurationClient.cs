using System.Threading.Tasks;
using System.Collections.Generic;
using TriPos.Shared.Common;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Interfaces
{
    /// <summary>
    /// A client interface for TriPos Lane Configuration Service
    /// </summary>
    public interface ILaneConfigurationClient
    {
        /// <summary>
        /// Used to retrieve the Lane Configuration.
        /// </summary>
        /// <param name="laneIdentifier">Lane identifier</param>
        /// <returns>Lane Configuration</returns>
        Task<LaneConfigurationSettings> GetLaneConfigurationAsync(ILaneIdentifier laneIdentifier);

        /// <summary>
        /// Used to retrieve all lane configurations.
        /// </summary>
        /// <param name="laneIdentifier">Lane identifier</param>
        /// <returns>All lane configurations as dictionary</returns>
        Task<Dictionary<int, LaneConfigurationSettings>> GetAllLaneConfigurationsAsync(ILaneIdentifier laneIdentifier);

        /// <summary>
        /// Used to add a Lane Configuration.
        /// </summary>
        /// <param name="laneIdentifier">Lane identifier</param>
        /// <param name="laneConfigurationSettings">Lane Configuration Settings</param>
        /// <returns>Lane Configuration Settings</returns>
        Task<LaneConfigurationSettings> AddLaneConfigurationAsync(ILaneIdentifier laneIdentifier, LaneConfigurationSettings laneConfigurationSettings);

        /// <summary>
        /// Used to update an existing Lane Configuration.
        /// </summary>
        /// <param name="laneIdentifier">Lane identifier</param>
        /// <param name="laneConfigurationSettings">Lane Configuration Settings</param>
        /// <returns>An updated Lane Configuration Settings</returns>
        Task<LaneConfigurationSettings> UpdateLaneConfigurationAsync(ILaneIdentifier laneIdentifier, LaneConfigurationSettings laneConfigurationSettings);

        /// <summary>
        /// Used to delete a Lane Configuration.
        /// </summary>
        /// <param name="laneIdentifier">Lane identifier</param>
        /// <returns>The result of the operation</returns>
        Task<bool> DeleteLaneConfigurationAsync(ILaneIdentifier laneIdentifier);
    }
}
