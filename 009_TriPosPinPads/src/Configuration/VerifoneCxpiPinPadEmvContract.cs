using TriPos.PinPads.Common;

namespace TriPos.PinPads.Configuration
{
    /// <summary>
    /// Contains configuration specific to Carbon VerifonePinPad devices so the same EMV code may be used
    /// for devices with different capabilities.
    /// </summary>
    public class VerifoneCxpiPinPadEmvContract : IPinPadEmvContract
    {
        /// <summary>
        /// Gets or sets the pin pad configuration.
        /// </summary>
        public IPinPadConfiguration PinPadConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the file downloader used for downloading files required for a particular driver.
        /// </summary>
        public IPinPadFileDownloader FileDownloader { get; set; }
    }
}
