using System.Drawing;
using System.IO;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// Implmentation of IResourceHander that reads files directly from file locations on 
    /// disk as oposed to over a http request.
    /// </summary>
    public class FileResourceHandler : IResourceHandler
    {
        public bool Exists(string resourcePath)
        {
            return File.Exists(resourcePath);
        }

        public Stream GetResource(string resourcePath)
        {
            // Opens read-only, sharing read access with other readers; the caller owns the stream and
            // must dispose it.
            return File.Open(resourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public Size GetImageResourceResolution(Stream stream)
        {
            // The Image is not disposed here, and the stream must stay open while the image is in
            // use.
            Image image = Image.FromStream(stream);
            return new Size(image.Width, image.Height);
        }
    }
}
