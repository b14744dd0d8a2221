/*
 * Asynchronously stores, reads and deletes pre-read quick chip data for each lane. SetAsync takes
 * an optional wait time to clear, which is null when omitted.
 */
using System;
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.Shared.Services
{
    public interface IPreReadQuickChipDataService
    {
        Task<Boolean> DeleteAsync(ILaneIdentifier laneIdentifier);
        Task<IQuickChipData> GetAsync(ILaneIdentifier laneIdentifier);
        Task SetAsync(ILaneIdentifier laneIdentifier, IQuickChipData data, TimeSpan? waitTimeToClear = null);
    }
}
