/*
 * Plain holder of a value string, a length and a label.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Common
{
    public class Aid
    {
        public string Value { get; set; }
        public int Length { get; set; }
        public string Label { get; set; }
    }
}
