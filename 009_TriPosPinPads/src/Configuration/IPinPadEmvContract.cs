/*
 * Bundles the configuration and file downloader objects passed to EMV configuration, both settable
 * so a caller can supply its own.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.PinPads.Common;
using TriPos.Shared.Configuration;

namespace TriPos.PinPads.Configuration
{
    public interface IPinPadEmvContract
    {
        /// <summary>
        /// IPinPadConfiguration
        /// </summary>
        IPinPadConfiguration PinPadConfiguration { get; set; }

        /// <summary>
        /// File Downloader
        /// </summary>
        IPinPadFileDownloader FileDownloader { get; set; }

    }
}
