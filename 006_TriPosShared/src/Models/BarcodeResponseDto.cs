/*
 * Pairs a lane id with a BarcodeRead; both are set by the constructor and only privately settable.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class BarcodeResponseDto
    {
        public BarcodeResponseDto(int laneId, BarcodeRead read)
        {
            LaneId = laneId;
            Read = read;
        }

        public int LaneId { get; private set; }

        public BarcodeRead Read { get; private set; }
    }
}
