/*
 * Round-trips a text file through the gzip helper, both to a file and to a stream, and checks the
 * default extension. It also checks that zipping a directory puts the entries under the
 * directory's own name, and that writing a zip over an existing larger archive leaves only the new
 * entries. Each test works in a TempFolder that is disposed at the end.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Welsavo.TriPos.Compression.Providers.Gzip.Logic;
using Xunit;

namespace TriPos.Tests.Compression
{
    public class GzipFileCompressionTests
    {
        [Fact]
        public void File_compresses_and_decompresses_to_the_same_text()
        {
            using var temp = new TempFolder();
            using var gzip = new GzipFileCompression();
            // The 200 repeated characters give the compressor a long run to shrink. The
            // two-argument File writes the text and returns its path.
            var input = temp.File("table.txt", "411111^VISA^CREDIT^" + new string('x', 200));
            // With one argument, File is used only as a path for output to be written to.
            var compressed = temp.File("table" + gzip.GetPreferredFileExtension());

            gzip.CompressFile(input, compressed);
            gzip.DecompressFile(compressed, temp.File("out.txt"));

            Assert.Equal(".gz", gzip.GetPreferredFileExtension());
            Assert.Equal(File.ReadAllText(input), File.ReadAllText(temp.File("out.txt")));
            // The single-argument overload hands back a readable stream of the decompressed bytes
            // instead of writing a file.
            using (var reader = new StreamReader(gzip.DecompressFile(compressed)))
            {
                Assert.Equal(File.ReadAllText(input), reader.ReadToEnd());
            }
            // Input that is not gzip data gives null rather than an exception.
            Assert.Null(gzip.DecompressFile(input));
        }

        [Fact]
        public void Directory_compresses_to_a_zip_under_its_own_name()
        {
            using var temp = new TempFolder();
            var data = Directory.CreateDirectory(Path.Combine(temp.Path, "data"));
            File.WriteAllText(Path.Combine(data.FullName, "a.txt"), "a");
            Directory.CreateDirectory(Path.Combine(data.FullName, "sub"));
            File.WriteAllText(Path.Combine(data.FullName, "sub", "b.txt"), "b");

            new GzipFileCompression().CompressDirectory(temp.File("data.zip"), CompressionLevel.Optimal, data.FullName);

            using var zip = ZipFile.OpenRead(temp.File("data.zip"));
            // Separators are normalised to '/' and names sorted, so the assertion holds whichever
            // separator or entry order the archive uses.
            Assert.Equal(new[] { "data/a.txt", "data/sub/b.txt" }, zip.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n));
        }

        [Fact]
        public void Files_compressed_over_an_older_larger_archive_give_only_the_new_entries()
        {
            using var temp = new TempFolder();
            var gzip = new GzipFileCompression();
            // Three files of 5000 copies of one letter each ('a', 'b', 'c'), so the first archive
            // is clearly larger than the second.
            var files = Enumerable.Range(0, 3).Select(i => temp.File($"f{i}.txt", new string((char)('a' + i), 5000))).ToArray();

            gzip.CompressFiles(temp.File("out.zip"), CompressionLevel.NoCompression, files);
            gzip.CompressFiles(temp.File("out.zip"), CompressionLevel.NoCompression, files[0]);

            using var zip = ZipFile.OpenRead(temp.File("out.zip"));
            // Only f0.txt is present, so the second call replaced the archive instead of adding to
            // it, and no bytes left from the longer file show up as entries.
            Assert.Equal(new[] { "f0.txt" }, zip.Entries.Select(e => e.FullName));
        }
    }
}
