/*
 * Carries a barcode scan request for a lane: identifiers plus optional scan settings that stay
 * null when the caller leaves them unset.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    public class BarcodeRequestDto : ILaneIdentifier, IRequestId
    {
        public int LaneId { get; set; }
        public string AcceptorId { get; set; }
        public string AccountId { get; set; }
        public string RequestId { get; set; }
        public bool? AimerLightsOn { get; set; }
        public BarcodeImageMode? Image { get; set; }
        public BarcodeLightingMode? Lighting { get; set; }
        public string Message { get; set; }
        public bool? ScanLightsOn { get; set; }
        public int? Timeout { get; set; }
        public bool? UseTrigger { get; set; }

        /// <summary>
        /// Copies only the six scan settings, nulls included. LaneId, AcceptorId, AccountId,
        /// RequestId and Message do not appear in the result, so callers needing those must read
        /// them from this object.
        /// </summary>
        public BarcodeScanOptions ToScanOptions()
        {
            return new BarcodeScanOptions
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
}
