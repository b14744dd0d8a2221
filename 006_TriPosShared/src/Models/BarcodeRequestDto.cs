/*
 * Request to scan a barcode on a lane, split by ToScanOptions into the scanner settings it copies
 * and the routing fields it keeps.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    public class BarcodeRequestDto : ILaneIdentifier, IRequestId
    {
        public int LaneId { get; set; }
        public string? AcceptorId { get; set; }
        public string? AccountId { get; set; }
        public string? RequestId { get; set; }
        public bool? AimerLightsOn { get; set; }
        public BarcodeImageMode? Image { get; set; }
        public BarcodeLightingMode? Lighting { get; set; }
        public string? Message { get; set; }
        public bool? ScanLightsOn { get; set; }
        public int? Timeout { get; set; }
        public bool? UseTrigger { get; set; }

        /// <summary>
        /// Copies the six scan settings as they are, nulls included; LaneId, AcceptorId, AccountId,
        /// RequestId and Message are not carried over.
        /// </summary>
        public BarcodeScanOptions ToScanOptions() => new()
        {
            AimerLightsOn = AimerLightsOn,
            Image = Image,
            Lighting = Lighting,
            ScanLightsOn = ScanLightsOn,
            Timeout = Timeout,
            UseTrigger = UseTrigger
        };
    }
}
