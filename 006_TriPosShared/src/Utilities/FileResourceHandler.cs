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
            // Opens with the default read-write access and sharing; the caller owns and must
            // dispose the stream.
            return File.Open(resourcePath, FileMode.Open);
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
