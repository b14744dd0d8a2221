namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// Prompt description
    /// </summary>
    public class VeriFoneFormAgentXpiPrompt : Common.Prompt
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the options. This defines the length and if to scroll
        /// </summary>
        /// <value>The options.</value>
        public short Options { get; set; }
    }
}
