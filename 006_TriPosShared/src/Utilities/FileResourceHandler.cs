using System.Drawing;
using System.IO;

namespace TriPos.Shared.Utilities
{
    public class FileResourceHandler : IResourceHandler
    {
        public bool Exists(string resourcePath)
        {
            return File.Exists(resourcePath);
        }

        public Stream GetResource(string resourcePath)
        {
            // Opens for reading with shared read access; the caller owns and must
            // dispose the stream.
            return File.Open(resourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public Size GetImageResourceResolution(Stream stream)
        {
            // Disposing the image does not close the stream passed in.
            using (Image image = Image.FromStream(stream))
            {
                return new Size(image.Width, image.Height);
            }
        }
    }
}
