using System.Linq;

namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// Device version information from the Form Agent
    /// </summary>
    public class FormAgentVersionInformation
    {
        /// <summary>
        /// Gets or sets the current version of the current form agent application
        /// </summary>
        /// <value>The application version.</value>
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Gets or sets the version of the XPI application
        /// </summary>
        /// <value>The XPI application version.</value>
        public string XpiApplicationVersion { get; set; }

        /// <summary>
        /// Gets or sets the version of the kernel
        /// </summary>
        /// <value>The kernel version.</value>
        public string XpiKernelVersion { get; set; }

        /// <summary>
        /// Gets or sets the version of the operating system
        /// </summary>
        /// <value>The operating system.</value>
        public string OperatingSystemVersion { get; set; }

        /// <summary>
        /// Gets or sets the device serial number
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the device model information
        /// </summary>
        /// <value>The model.</value>
        public string Model { get; set; }
        
        /// <summary>
        /// Gets or sets the current raw response
        /// </summary>
        /// <value>The raw response.</value>
        public string RawInformation { get; set; }
    }
}
