using System.IO;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Utilities
{
    public static class FileUtility
    {
        /// <summary>
        /// Given a relative file path, this method returns the full file name on disk 
        /// corresponding to the relative file path.
        /// </summary>
        /// <param name="relativeFileLocation">
        /// The relative file location.
        /// </param>
        /// <returns>
        /// The full path in the working directory if the file exists there; otherwise, the path relative to the assembly location.
        /// </returns>
        public static string GetFileLocationOnDisk(string relativeFileLocation)
        {
            // First, test using the working directory.  If this returns true, then the
            // path is a full path name on the disk and can be used as-is.
            string fullFilePath = Path.GetFullPath(relativeFileLocation);

            Log.Trace($"Looking for file at: {fullFilePath}");

            // A relative path resolves against the current working directory first.
            if (File.Exists(fullFilePath))
            {
                return fullFilePath;
            }

            // If the path is a relative path, calculate the full file path using the location
            // of the assembly instead of the location of the working directory as a second try.
            string assemblyFullPath = Path.Combine(AssemblyUtility.GetExcecutingAssemblyDirectory(), relativeFileLocation);
            Log.Trace($"Did not find file locally, using assembly location to find file: {assemblyFullPath}");

            // Returned without checking that it exists, so callers must handle a missing file.
            return assemblyFullPath;
        }
    }
}
