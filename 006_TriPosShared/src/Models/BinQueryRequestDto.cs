/*
 * Extends RequestBaseDto with a manual-entry flag and a string-typed IsCscSupported.
 */
namespace TriPos.Shared.Models
{
    public class BinQueryRequestDto : RequestBaseDto
    {
        public bool InvokeManualEntry { get; set; }

        public string? IsCscSupported { get; set; }
    }
}
