/*
 * Validation criteria for a read packet; the nullable counts may be left unset.
 */
namespace TriPos.PinPads.Common
{
    public class PacketValidationSettings
    {
        public string Command { get; set; }
        public int? MinByteLength { get; set; }
        public string StartsWith { get; set; }
        public int? MinFieldsLength { get; set; }
    }
}
