namespace TriPos.PinPads.Common
{
    /// <summary>
    /// Represents EMV standard 9F33 Terminal Capabilities 3 bytes string.
    /// </summary>
    public class TerminalCapabilities
    {
        /// <summary>
        /// Constructs a new terminal capabilities with the given string.
        /// </summary>
        /// <param name="terminalCapabilities">The 3 bytes string that represents terminal capabilities.</param>
        public TerminalCapabilities(string terminalCapabilities)
        {
            // Only a 6-character hex string is accepted. Any other input leaves CvmCapability
            // null.
            if (!string.IsNullOrEmpty(terminalCapabilities) && terminalCapabilities.Length == 6)
            {
                // Byte 2 of tag 9F33 holds the CVM capabilities. For example "E0F8C8" gives "F8".
                CvmCapability = new CvmCapability(terminalCapabilities.Substring(2, 2));
            }
        }
        /// <summary>
        /// Gets the cvm capability.
        /// </summary>
        /// <value>
        /// The cvm capability.
        /// </value>
        public CvmCapability CvmCapability { get; private set; }
    }
}
