using TriPos.Shared.Common;

namespace TriPos.PinPads.Common
{
    /// <summary>
    ///     Class Prompt.
    /// </summary>
    public abstract class Prompt
    {

        /// <summary>
        /// PromptType
        /// </summary>
        public InputPromptType PromptType { get; set; }

        /// <summary>
        /// IsAlphaNumeric
        /// </summary>
        public bool IsAlphaNumeric { get; set; }

        /// <summary>
        /// MinEntries
        /// </summary>
        public int MinEntries { get; set; }

        /// <summary>
        /// MaxEntries
        /// </summary>
        public int MaxEntries { get; set; }

        /// <summary>
        /// DefaultFormatType
        /// </summary>
        public InputFormatType DefaultFormatType { get; set; }
    }
}
