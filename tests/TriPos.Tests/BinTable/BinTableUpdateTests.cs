/*
 * Runs the BIN table updater end to end against a local HttpListener serving a gzipped tar with
 * the table and its .tri signature, then checks where the files end up. Packages are built in
 * memory: Gzip compresses bytes, Tri gzips the SHA-512 of the compressed table, and Package tars
 * both entries before gzipping the tar. UpdateFrom binds a fresh loopback port per call and stops
 * its listener afterwards, so each test owns its server. The validator theory writes files
 * straight into a temp folder and skips the download.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Tar;
using Welsavo.TriPos.BinTable.Logic;
using Welsavo.TriPos.BinTable.Logic.Exceptions;
using Welsavo.TriPos.BinTable.Logic.Models;
using Welsavo.TriPos.BinTable.Providers.Http;
using Welsavo.TriPos.BinTable.Providers.Http.Exceptions;
using Xunit;
using BinLookup = TriPos.Pipeline.Processes.Transactions.BinLookup;

namespace TriPos.Tests.BinTable
{
    /// <summary>BIN table update (003 updater, 015 HTTP downloader, 016 contracts) against a listener on 127.0.0.1.</summary>
    public class BinTableUpdateTests
    {
        private const string Table = "UsBinFile.gz";
        /// <summary>
        /// Twelve fields separated by carets; the theory rows show ten fields or space separators
        /// are rejected.
        /// </summary>
        private const string GoodLine = "16^06^489528000000^TESTNET^N^4^0^0^0^0^0^0";

        [Fact]
        public async Task Update_downloads_unpacks_validates_and_moves_the_table_in_archiving_the_old_one()
        {
            using var temp = new TempFolder();
            // Two lines in the first package and one in the second, so the archived table and the
            // current one can be told apart.
            var first = Gzip(GoodLine + "\n" + GoodLine.Replace("489528", "400555"));
            var second = Gzip(GoodLine);

            await UpdateFrom(temp, Package(first, Tri(first)));
            await UpdateFrom(temp, Package(second, Tri(second)));

            Assert.Equal(second, File.ReadAllBytes(Path.Combine(temp.Path, Table)));
            Assert.Equal(Tri(second), File.ReadAllBytes(Path.Combine(temp.Path, Table + ".tri")));
            Assert.Equal(first, File.ReadAllBytes(Path.Combine(temp.Path, "Archive", Table)));
            Assert.Empty(Directory.GetFiles(Path.Combine(temp.Path, "Staging")));
            Assert.False(File.Exists(Path.Combine(temp.Path, "bins.tar.gz")));
        }

        [Fact]
        public async Task The_program_uses_the_updated_table_once_the_BIN_file_is_refreshed()
        {
            using var temp = new TempFolder();
            var binFile = Path.Combine(temp.Path, Table);
            var table = Gzip(GoodLine);
            Assert.Null(BinLookup.BinTable.Instance(binFile).LookupClearAccountNumber("4895280000000006"));   // built-in table

            await UpdateFrom(temp, Package(table, Tri(table)));
            // The refresh runs after the updated file is in place; the next lookup through
            // Instance for the same path then finds the test line's network.
            new BinLookup.BinFileRefresher().RefreshBinFile(binFile);

            Assert.Contains("TESTNET", BinLookup.BinTable.Instance(binFile).LookupClearAccountNumber("4895280000000006").Networks);
        }

        [Fact]
        public async Task Update_with_a_bad_table_moves_it_to_Error_and_throws()
        {
            using var temp = new TempFolder();
            // Only ten fields, so validation fails even though the signature matches this table.
            var bad = Gzip("16^06^489528000000^TESTNET^N^4^0^0^0^0");

            await Assert.ThrowsAsync<BinFileValidationException>(() => UpdateFrom(temp, Package(bad, Tri(bad))));

            // Two files land in Error, and nothing reaches the live table path.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(temp.Path, "Error")).Length);
            Assert.False(File.Exists(Path.Combine(temp.Path, Table)));
        }

        [Fact]
        public async Task Update_fails_when_the_server_answers_an_error()
        {
            using var temp = new TempFolder();
            // A null body makes the listener answer 404, which surfaces from the update as
            // BinFileDownloadException.
            await Assert.ThrowsAsync<BinFileDownloadException>(() => UpdateFrom(temp, null));
        }

        /// <summary>
        /// Rows: a leading HEADER^ record and a trailing TRAILR^ line are accepted, ten fields or
        /// spaces instead of carets are rejected, and a signature made from other content fails.
        /// </summary>
        [Theory]
        [InlineData(GoodLine, null, true)]
        [InlineData("HEADER^" + GoodLine, null, true)]
        [InlineData(GoodLine + "\nTRAILR^" + GoodLine, null, true)]
        [InlineData("16^06^489528000000^TESTNET^N^4^0^0^0^0", null, false)]
        [InlineData("16 06 489528000000 TESTNET N 4 0 0 0 0 0 0", null, false)]
        [InlineData(GoodLine, "other table", false)]
        public async Task Validator_applies_the_line_and_signature_rules(string content, string signedContent, bool valid)
        {
            using var temp = new TempFolder();
            File.WriteAllBytes(Path.Combine(temp.Path, Table), Gzip(content));
            // The table and the signed copy are compressed separately, so valid rows need Gzip to
            // produce equal bytes for equal text.
            File.WriteAllBytes(Path.Combine(temp.Path, Table + ".tri"), Tri(Gzip(signedContent ?? content)));

            var result = await BinTableFileValidator.ValidateAsync(temp.Path, Table);

            Assert.Equal(valid, result.IsFileValid);
            Assert.Equal(valid, result.Messages.Count == 0);
        }

        private static async Task UpdateFrom(TempFolder temp, byte[] body)
        {
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Answers every request with the same status and body until Stop; GetContextAsync then
            // throws, which ends the loop.
            var serving = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                    context.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null) await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            // The client's base address is the package URL itself; the options name the same file,
            // which the first test expects to be gone from the folder afterwards.
            using var client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/bins.tar.gz") };
            try
            {
                await new BinTableFileUpdater(new BinTableUpdateOptions(temp.Path, "bins.tar.gz", 1, 1), new BinTableFileHttpDownloader(client)).UpdateAsync();
            }
            finally
            {
                // Stopping in finally frees the port and ends the serving loop even when the
                // update throws.
                listener.Stop();
            }
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick a free port, which is read and released for the
            // HttpListener to bind.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private static byte[] Gzip(string text) => Gzip(Encoding.ASCII.GetBytes(text));

        private static byte[] Gzip(byte[] data)
        {
            using var output = new MemoryStream();
            // The inner using disposes the GZipStream before ToArray so its trailer is written
            // into output.
            using (var gzip = new GZipStream(output, CompressionMode.Compress)) gzip.Write(data, 0, data.Length);
            return output.ToArray();
        }

        /// <summary>The .tri signature: the gzipped SHA-512 of the (still compressed) table.</summary>
        private static byte[] Tri(byte[] table)
        {
            using var sha = SHA512.Create();
            return Gzip(sha.ComputeHash(table));
        }

        private static byte[] Package(byte[] table, byte[] signature)
        {
            using var tar = new MemoryStream();
            using (var output = new TarOutputStream(tar, Encoding.ASCII))
            {
                foreach (var (name, data) in new[] { (Table, table), (Table + ".tri", signature) })
                {
                    var entry = TarEntry.CreateTarEntry(name);
                    // A tar header carries the entry size, so Size must be set before PutNextEntry
                    // writes it.
                    entry.Size = data.Length;
                    output.PutNextEntry(entry);
                    output.Write(data, 0, data.Length);
                    output.CloseEntry();
                }
            }
            // Read after the tar stream's block has ended so its closing blocks are included;
            // ToArray also works on a closed MemoryStream.
            return Gzip(tar.ToArray());
        }
    }
}
