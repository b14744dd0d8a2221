/*
 * Fetches one lane's configuration through the client and reduces it to a single lane-locking
 * flag, returning false whenever anything in the lookup throws.
 */
using System.Threading.Tasks;
using Welsavo.TriPos.LaneConfiguration.Contracts.Interfaces;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Extensions
{
    public static class LaneConfigurationClientExtensions
    {
        public static async Task<bool> IsLaneLockingEnabled(
            this ILaneConfigurationClient laneConfigurationClient,
            int laneId,
            int accountId,
            string acceptorId, 
            System.Guid requestId
            )
        {
            try
            {
                // LaneIdentifierDto takes its ids as strings, so the int account id and the Guid
                // request id are converted here.
                var laneConfigurationSettings = await laneConfigurationClient.GetLaneConfigurationAsync(new LaneIdentifierDto(laneId, accountId.ToString(), acceptorId, requestId.ToString()));
                return laneConfigurationSettings.LaneLockingEnabled ?? laneConfigurationSettings.LaneLockingEnabled.Value;
            }
            catch
            {
                // Any exception from the client call or from reading the result, whatever its
                // kind, ends as false.
                return false;
            }
        }
    }
}
