using ServiceStack;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// One EMV tag as a hex key and its value, as listed in EmvDto.Tags.
    /// </summary>
    public class TagDto
    {
        /// <summary>
        /// Hex string of EMV Tag
        /// Example: 5f24
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// The string of the value of the tag. When the <see cref="Key"/> refers to a hex based tag, this should also be in Hex and contain no "human-readable" values (for example no special characters like "/" and no spaces between bytes)
        /// </summary>
        public string Value { get; set; }
    }
}
