using System;
using System.IO;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// IDisposable, so the underlying watcher is released by Dispose.
    /// </summary>
    public interface IFileWatcherUtility : IDisposable
    {
        /// <summary>
        /// Sets the FileWatcherUtility onto a specific file path. Whenever the
        /// file at that path is changed, an event will be sent notifying subscribers
        /// that the file has changed.
        /// </summary>
        /// <param name="path">Path of the file that is to be watched.</param>
        void WatchFile(string path);

        /// <summary>
        /// Fires notifying any listeners that the file at a specific path has changed.
        /// Parameters are consistent with <see cref="System.IO.FileSystemWatcher"/>
        /// events, which is what is being used within the file watcher to determine
        /// file manipulation.
        /// </summary>
        event FileSystemEventHandler FileChanged;
    }
}
