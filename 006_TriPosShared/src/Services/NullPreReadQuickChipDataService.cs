using System;
using System.Threading.Tasks;

using TriPos.Shared.Common;

namespace TriPos.Shared.Services
{
    /// <summary>
    /// No-op's out the pre-read quick chip data service, since the default behavior is to not touch the data.
    /// </summary>
    public class NullPreReadQuickChipDataService : IPreReadQuickChipDataService
    {
        /// <inheritdoc />
        public Task<bool> DeleteAsync(ILaneIdentifier laneIdentifier)
        {
            // Reports success because there is never anything to delete.
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public Task<IQuickChipData> GetAsync(ILaneIdentifier laneIdentifier)
        {
            // Every lane reads as having no pre-read data, so callers must handle null.
            return Task.FromResult<IQuickChipData>(null);
        }

        /// <inheritdoc />
        public Task SetAsync(ILaneIdentifier laneIdentifier, IQuickChipData data, TimeSpan? waitTimeToClear = null)
        {
            // The data and waitTimeToClear are discarded.
            return Task.CompletedTask;
        }
    }
}
