using System.IO;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Utilities
{
    public static class FileUtility
    {
        public static string GetFileLocationOnDisk(string relativeFileLocation)
        {
            // This is for things like unit tests, where we don't have the file path
            var locationOnDisk = Path.GetFullPath(relativeFileLocation);
            Log.Trace(string.Format("Looking for file at: {0}", locationOnDisk));
            if (File.Exists(locationOnDisk))
            {
                return locationOnDisk;
            }

            // Find the file using the Service binary directory as the starting point
            locationOnDisk = Path.Combine(AssemblyUtility.GetExcecutingAssemblyDirectory(), relativeFileLocation);
            Log.Trace(string.Format("Did not find file locally, using assembly location to find file: {0}", locationOnDisk));
            return locationOnDisk;
        }
    }
}
