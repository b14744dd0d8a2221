using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using Microsoft.ServiceFabric.Services.Remoting;
using System.Threading;
using System.Threading.Tasks;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Interfaces
{
    /// <summary>
    /// This is the Service Fabric remoting contract. Every method returns a Task, and every
    /// argument and result must be serializable across the remoting boundary, so adding a parameter
    /// or changing a type affects both caller and service. All five operations take the same
    /// request DTO. The cancellation token defaults to none, so callers may omit it. Add, get,
    /// update and delete return a single-configuration response. GetAllLaneConfigurationsAsync uses
    /// a separate response type, so code that handles the single response cannot read its result.
    /// </summary>
    public interface ILaneConfigurationSFService : IService
    {
        /// <summary>
        /// Used to create an additional lane configuration to the existing config list
        /// </summary>
        /// <param name="laneConfigRequestDto">Lane configuration request</param>
        /// <param name="cancellationToken">Token for cancellation</param>
        /// <returns>LaneConfigurationResponseDto</returns>
        Task<LaneConfigurationResponseDto> AddLaneConfigurationAsync(LaneConfigurationRequestDto laneConfigRequestDto, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Used to delete an existing lane configuration
        /// </summary>
        /// <param name="laneConfigRequestDto">Lane configuration request</param>
        /// <param name="cancellationToken">Token for cancellation</param>
        /// <returns>LaneConfigurationResponseDto</returns>
        Task<LaneConfigurationResponseDto> DeleteLaneConfigurationAsync(LaneConfigurationRequestDto laneConfigRequestDto, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Used to retrieve the lane configuration
        /// </summary>
        /// <param name="laneConfigRequestDto">Lane configuration request</param>
        /// <param name="cancellationToken">Token for cancellation</param>
        /// <returns>LaneConfigurationResponseDto</returns>
        Task<LaneConfigurationResponseDto> GetLaneConfigurationAsync(LaneConfigurationRequestDto laneConfigRequestDto, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Used to retrieve all the lane configurations
        /// </summary>
        /// <param name="laneConfigRequestDto">Lane configuration request</param>
        /// <param name="cancellationToken">Token for cancellation</param>
        /// <returns>LaneConfigurationsAllResponseDto</returns>
        Task<LaneConfigurationsAllResponseDto> GetAllLaneConfigurationsAsync(LaneConfigurationRequestDto laneConfigRequestDto, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Used to update an existing lane configuration
        /// </summary>
        /// <param name="laneConfigRequestDto">Lane configuration request</param>
        /// <param name="cancellationToken">Token for cancellation</param>
        /// <returns>LaneConfigurationResponseDto</returns>
        Task<LaneConfigurationResponseDto> UpdateLaneConfigurationAsync(LaneConfigurationRequestDto laneConfigRequestDto, CancellationToken cancellationToken = default(CancellationToken));
    }
}
