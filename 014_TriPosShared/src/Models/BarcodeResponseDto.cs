/*
 * Pairs a lane id with a barcode read result. Both properties are set only through the
 * constructor.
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
