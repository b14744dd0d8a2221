/*
 * Names a downloadable file with a settable VersionBacker string and a read-only Version.
 */
using System;

namespace TriPos.PinPads.Common
{
    public interface IFileDownloadItem
    {
        string Name { get; set; }

        string VersionBacker { get; set; }

        Version Version { get; }
    }
}
