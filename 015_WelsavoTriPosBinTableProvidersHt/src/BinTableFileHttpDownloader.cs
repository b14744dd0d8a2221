/*
 * Downloads a BIN table file with an HTTP GET through the injected HttpClient and writes the
 * response body to a stream or to a file. The path overload creates the file and passes its stream
 * to the stream overload. The request sets no URI, so it relies on the client's BaseAddress. A
 * non-success status throws BinFileDownloadException before anything is written.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Welsavo.TriPos.BinTable.Contracts.Interfaces;
using Welsavo.TriPos.BinTable.Providers.Http.Exceptions;
using Welsavo.TriPos.Validation.Contracts.Logic;

namespace Welsavo.TriPos.BinTable.Providers.Http
{
    public class BinTableFileHttpDownloader : IBinTableFileDownloader
    {
        private readonly HttpClient _httpClient;

        public BinTableFileHttpDownloader(HttpClient httpClient)
        {
            _httpClient = Guard.ThrowIfNullOrDefault(httpClient, nameof(httpClient));
        }

        public async Task DownloadToAsync(string path)
        {
            // FileMode.Create truncates an existing file. If the download fails, the file is left
            // empty.
            using (var fileStream = File.Open(path, FileMode.Create))
            {
                await DownloadToAsync(fileStream).ConfigureAwait(false);
            }
        }

        public async Task DownloadToAsync(Stream destination)
        {
            // With no RequestUri set, HttpClient sends the request to its BaseAddress.
            var httpRequestMessage = new HttpRequestMessage()
            {
                Method = HttpMethod.Get
            };

            var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);

            // The status is checked before copying, so an error response body never reaches the
            // destination.
            if (!response.IsSuccessStatusCode)
            {
                throw new BinFileDownloadException("Error while getting BIN file: " + response.ReasonPhrase);
            }

            await response.Content.CopyToAsync(destination).ConfigureAwait(false);
        }
    }
}
