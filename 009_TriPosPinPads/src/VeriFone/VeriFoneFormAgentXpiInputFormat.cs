namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// Format string and Display string for a an XPI Input Request
    /// </summary>
    public class VeriFoneFormAgentXpiInputFormat
    {
        /// <summary>
        /// Format string sent with an XPI input request.
        /// </summary>
        public string FormatString { get; set; }

        /// <summary>
        /// Text shown on the terminal alongside the input.
        /// </summary>
        public string DisplayString { get; set; }
    }
}
