using System.IO;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Uploads a file to the PED.
    /// </summary>
    public class FilePutBeginningEventArgs : BeginningEventArgs
    {
        /// <summary>
        /// Constructor for FilePutBeginningEventArgs
        /// </summary>
        /// <param name="action">Default is BeginningEventAction.FilePut (do not set)</param>
        public FilePutBeginningEventArgs(BeginningEventAction action) : base(action)
        {
        }

        /// <summary>
        /// File to upload
        /// </summary>
        public FileInfo File { get; set; }

        /// <summary>
        /// Whether or not to overwrite an existing file with the same name
        /// </summary>
        public bool Overwrite { get; set; }
    }
}
