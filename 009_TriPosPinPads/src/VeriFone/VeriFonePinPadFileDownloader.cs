/*
 * The VeriFone class for the IPinPadFileDownloader contract. Its members are a transport property,
 * file-write entry points, a status query that returns text, and a reboot that takes an optional
 * unitTest flag.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.IO.Ports;

namespace TriPos.PinPads.VeriFone
{
    using Common;

    using Shared.Exceptions;
    using Shared.Logging;
    using Shared.Extensions;

    using System.Threading.Tasks;
    using Transport;
    using System.Collections.Specialized;

    public class VeriFonePinPadFileDownloader : IPinPadFileDownloader
    {
        public IPinPadTransport Transport
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Besides the name, extension and stream, this overload takes an optional
        /// OrderedDictionary of variables, which defaults to null.
        /// </summary>
        public Task FileWriteAndUpdateVersionVarAsync(string name, string extension, Stream fileStream, bool unitTest, string useFileNameForDestination = "", OrderedDictionary variables = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The three FileWriteAsync overloads differ only in how the source is identified: a full
        /// path string, a FileInfo, or a name plus extension. Each also takes the unitTest flag and
        /// an optional destination file name that defaults to an empty string.
        /// </summary>
        public Task FileWriteAsync(string fullFilePath, Stream fileStream, bool unitTest, string useFileNameForDestination = "")
        {
            throw new NotImplementedException();
        }

        public Task FileWriteAsync(FileInfo fileInfo, Stream fileStream, bool unitTest, string useFileNameForDestination = "")
        {
            throw new NotImplementedException();
        }

        public Task FileWriteAsync(string name, string extension, Stream fileStream, bool unitTest, string useFileNameForDestination = "")
        {
            throw new NotImplementedException();
        }

        public Task<string> GetStatusAsync()
        {
            throw new NotImplementedException();
        }

        public Task RebootAsync( bool unitTest = false )
        {
            throw new NotImplementedException();
        }
    }
}
