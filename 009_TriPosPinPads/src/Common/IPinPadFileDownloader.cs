/*
 * Writes a file stream to the pin pad over a settable transport and can reboot it afterward. Its
 * three FileWriteAsync overloads name the target by full path, by FileInfo, or by name and
 * extension. Each takes a unitTest flag. One variant can also set configuration variables.
 */
using System.IO;
using System.Collections.Specialized;
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Common
{
    public interface IPinPadFileDownloader
    {
        TriPos.PinPads.Transport.IPinPadTransport Transport { get; set; }

        Task FileWriteAsync(string fullFilePath, Stream fileStream, bool unitTest, string useFileNameForDestination = "");
        Task FileWriteAsync(FileInfo fileInfo, Stream fileStream, bool unitTest, string useFileNameForDestination = "");
        Task FileWriteAsync(string name, string extension, Stream fileStream, bool unitTest, string useFileNameForDestination = "");

        /// <summary>
        /// The name-and-extension write plus an optional OrderedDictionary of variables, which is
        /// null when omitted.
        /// </summary>
        Task FileWriteAndUpdateVersionVarAsync(string name, string extension, Stream fileStream, bool unitTest, string useFileNameForDestination = "", OrderedDictionary variables = null);

        Task RebootAsync(bool unitTest = false);
    }
}
