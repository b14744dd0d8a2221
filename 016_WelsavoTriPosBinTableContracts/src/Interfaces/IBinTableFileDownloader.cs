using System.IO;
using System.Threading.Tasks;

namespace Welsavo.TriPos.BinTable.Contracts.Interfaces
{
    /// <summary>
    /// The two overloads share one name and differ only in whether the target is a path or an open
    /// stream.
    /// </summary>
    public interface IBinTableFileDownloader
    {
        /// <summary>
        /// Provides the function asynchronous exchange file and write to filestream.
        /// </summary>
        /// <param name="path">The root path.</param>
        /// <returns>Returns a task that completes once the download is done.</returns>
        Task DownloadToAsync(string path);

        /// <summary>
        /// Provides the function asynchronous exchange file to Downstream.
        /// </summary>
        /// <param name="destination">The destination stream.</param>
        /// <returns>Returns a task that completes once the download is done.</returns>
        Task DownloadToAsync(Stream destination);
    }
}
