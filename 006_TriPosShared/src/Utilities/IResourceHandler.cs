using System.Drawing;
using System.IO;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// Class used for retrieving and validating manipulating app resources.
    /// </summary>
    public interface IResourceHandler
    {
        /// <summary>
        /// Checks to see whether or not a given path exists.
        /// </summary>
        /// <param name="resourcePath"></param>
        /// <returns>True if it exists, false if it doesn't</returns>
        bool Exists(string resourcePath);

        /// <summary>
        /// Retrieves the stream associated with a given resource path.
        /// </summary>
        /// <param name="resourcePath"></param>
        /// <returns></returns>
        Stream GetResource(string resourcePath);

        /// <summary>
        /// Gets the dimensions of a given resource's stream.
        /// </summary>
        /// <param name="stream">stream associated with the resource.</param>
        /// <returns></returns>
        Size GetImageResourceResolution(Stream stream);
    }
}
