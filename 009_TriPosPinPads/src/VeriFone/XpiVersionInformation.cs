namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// Class to hold information returned from an XPI S95 command.
    /// </summary>
    public class XpiVersionInformation
    {
        /// <summary>
        /// Gets or sets the device apps version.
        /// </summary>
        /// <value>The device apps version.</value>
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Gets or sets the device os version.
        /// </summary>
        /// <value>The device os version.</value>
        public string OperatingSystemVersion { get; set; }

        /// <summary>
        /// Gets or sets the device security version.
        /// </summary>
        /// <value>The device security version.</value>
        public string SecurityVersion { get; set; }

        /// <summary>
        /// Gets or sets the device EMV Kernel version.
        /// </summary>
        /// <value>The device EMV Kernel version.</value>
        public string EmvKernelVersion { get; set; }

        /// <summary>
        /// Gets or sets the device serial number.
        /// </summary>
        /// <value>The device serial number.</value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the type of device.<para />
        /// CS50, CS58, MX915, UX300, VX680 or MX925
        /// </summary>
        /// <value>The type of device.</value>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the raw device information string.
        /// </summary>
        public string RawDeviceInformation { get; set; }
    }
}
