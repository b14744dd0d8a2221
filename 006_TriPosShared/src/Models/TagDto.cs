 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// One EMV tag as a key and value pair, both held as text.
    /// </summary>
    public class TagDto
    {
        /// <summary>
        /// A code indicating the name of an EMV tag. For a list of valid values, see EMV Tag Properties.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Value of the EMV tag
        /// </summary>
        public string Value { get; set; }


    }
}
