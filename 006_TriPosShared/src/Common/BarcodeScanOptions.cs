/*
 * Barcode scan settings; every property is nullable, so null means the option was not given.
 */
namespace TriPos.Shared.Common
{
    public class BarcodeScanOptions
    {
        public bool? AimerLightsOn { get; set; }

        public BarcodeImageMode? Image { get; set; }

        public BarcodeLightingMode? Lighting { get; set; }

        public bool? ScanLightsOn { get; set; }

        public int? Timeout { get; set; }

        public bool? UseTrigger { get; set; }
    }
}
