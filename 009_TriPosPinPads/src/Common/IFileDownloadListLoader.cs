/*
 * Loads a list of file download items from a named list file, typed by disk-item and item
 * parameters.
 */
using System.Collections.Generic;

namespace TriPos.PinPads.Common
{
    public interface IFileDownloadListLoader
    {
        IList<IFileDownloadItem> LoadList<TD, TR>(string listFileName)
            where TD : IDiskFileDownloadItem
            where TR : IFileDownloadItem;
    }
}
