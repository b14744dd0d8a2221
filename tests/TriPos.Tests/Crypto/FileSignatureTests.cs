/*
 * Creates a file signature, then checks that it validates from paths and from streams and is
 * rejected once the file changes. A second test checks that the certificate thumbprint cache looks
 * up entries exactly and keeps its last non-null whitelist.
 */
using System.IO;
using Welsavo.TriPos.Crypto.Contracts.Exceptions;
using Welsavo.TriPos.Crypto.Contracts.Providers;
using Welsavo.TriPos.Crypto.Sha512.Hashing;
using Xunit;

namespace TriPos.Tests.Crypto
{
    public class FileSignatureTests
    {
        [Fact]
        public void Signature_validates_its_file_and_rejects_a_tampered_one()
        {
            using var temp = new TempFolder();
            var file = temp.File("table.gz", "original");
            var signature = new FileSignature();

            // Create writes the signature beside the file, with the same base name and a .sig
            // extension.
            Assert.True(signature.Create(file));
            // 64 bytes is the length of a SHA-512 digest.
            Assert.Equal(64, new FileInfo(temp.File("table.sig")).Length);
            Assert.True(signature.Validate(file, temp.File("table.sig")));
            Assert.True(signature.Validate(new MemoryStream(File.ReadAllBytes(file)), new MemoryStream(File.ReadAllBytes(temp.File("table.sig")))));

            File.WriteAllText(file, "tampered");
            // A mismatch throws HashException instead of returning false, for both the path and
            // the stream overloads.
            Assert.Throws<HashException>(() => signature.Validate(file, temp.File("table.sig")));
            Assert.Throws<HashException>(() => signature.Validate(new MemoryStream(File.ReadAllBytes(file)), new MemoryStream(File.ReadAllBytes(temp.File("table.sig")))));
            // A missing signature file surfaces as FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => signature.Validate(file, temp.File("missing.sig")));
        }

        [Fact]
        public void Thumbprint_cache_answers_from_the_latest_whitelist()
        {
            // Duplicate thumbprints are accepted. Lookups are case-sensitive, and a blank value is
            // never found.
            var cache = new CertificateWhitelistCache(new[] { "AB12", "AB12" });
            Assert.True(cache.ContainsCertificateThumbprint("AB12"));
            Assert.False(cache.ContainsCertificateThumbprint("ab12"));
            Assert.False(cache.ContainsCertificateThumbprint(" "));

            cache.SetWhitelist(new[] { "CD34" });
            // A null whitelist leaves the previous list ("CD34") in place.
            cache.SetWhitelist(null);

            Assert.False(cache.ContainsCertificateThumbprint("AB12"));
            Assert.Equal(new[] { "CD34" }, cache.GetCertificateThumbprints());
        }
    }
}
