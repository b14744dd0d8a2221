using System;
using System.Linq;
using TriPos.PinPads.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Ingenico;
using TriPos.PinPads.Utilities;

namespace TriPos.PinPads.Configuration
{
    /// <summary>
    /// Contains configuration specific to Ingenico pin pads so the same EMV code may be used
    /// for devices with different capabilities.
    /// </summary>
    public class IngenicoPinPadEmvContract : IPinPadEmvContract
    {
        /// <summary>
        /// Gets or sets the rbamode.  The RBA mode dictates the primary config used for
        /// PCI version and other encryption keys.  Value in the registry overrides this value.
        /// </summary>
        public RbaType RbaType { get; set; }

        /// <summary>
        /// Gets or sets the version of the driver that is executing the EMV parameters.  This should only be set to 4.4.0 or higher.
        /// </summary>
        public IApplicationVersion ApplicationVersion { get; set; }

        /// <summary>
        /// Gets or sets the pin pad configuration.
        /// </summary>
        public IPinPadConfiguration PinPadConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the file downloader used for downloading files required for a particular driver.
        /// </summary>
        public IPinPadFileDownloader FileDownloader { get; set; }

        /// <summary>
        /// Gets or sets the PCI version the device is using.
        /// </summary>
        public string PciVersion { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating whether the device was configured for P2PE and has the
        /// encryption key in slot 4
        /// </summary>
        public bool IsP2peEncryptionKeyInIndex4 { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating whether the device was configured for P2PE and has the
        /// encryption key in slot 5
        /// </summary>
        public bool IsP2peEncryptionKeyInIndex5 { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating whether the device has been setup for parameter (UPP) downloads
        /// </summary>
        public bool IsValidatedUpp
        {
            // NOTE: This now only permits Tetra devices from using UPP config
            get => Enum.IsDefined(typeof(TetraDevices), RbaType.ToString()) && IsP2peEncryptionKeyInIndex5 && !string.IsNullOrWhiteSpace(PciVersion);
        }
    }
}
