/*
 * Watches a single file for last-write changes and re-raises each change as FileChanged, with this
 * wrapper as the sender. WatchFile points the inner FileSystemWatcher at the file's directory,
 * filters on its name, hooks the handler and then turns on raising. Dispose stops raising,
 * detaches the handler and releases the inner watcher. Later Dispose calls do nothing.
 */
using System;
using System.IO;
using TriPos.Shared.Utilities;

namespace TriPos.Api.Utilities
{
    public class FileWatcher : IFileWatcherUtility, IDisposable
    {
        private readonly FileSystemWatcher fileSystemWatcher;
        private bool disposed;

        public FileWatcher()
        {
            fileSystemWatcher = new FileSystemWatcher();
        }

        public event FileSystemEventHandler FileChanged;

        public void WatchFile(string path)
        {
            // The path is split so that only this file in this directory matches. For example,
            // "C:\data\app.config" gives a watch path of "C:\data" and a filter of "app.config".
            fileSystemWatcher.Path = Path.GetDirectoryName(path);
            fileSystemWatcher.Filter = Path.GetFileName(path);
            fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            fileSystemWatcher.IncludeSubdirectories = false;

            fileSystemWatcher.Changed += FileSystemWatcherOnChanged;

            // This is set last so that events start only after the filter and handler are in
            // place.
            fileSystemWatcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs e)
        {
            // The null-conditional call means a change with no subscribers is simply dropped.
            FileChanged?.Invoke(this, e);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls no-ops.
            if (disposed)
            {
                return;
            }

            if ((fileSystemWatcher != null) && disposing)
            {
                fileSystemWatcher.EnableRaisingEvents = false;
                fileSystemWatcher.Changed -= FileSystemWatcherOnChanged;
                fileSystemWatcher.Dispose();
            }

            disposed = true;
        }
    }
}
