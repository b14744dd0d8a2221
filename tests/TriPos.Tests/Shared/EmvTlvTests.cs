/*
 * Runs TlvUtility and EmvUtility on hand-built tags. The tests cover a BER-TLV encode and parse
 * round trip, the offline decision read from the cryptogram information data, and the cardholder
 * verification method read from the CVM results.
 */
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Utilities;
using Xunit;

namespace TriPos.Tests.Shared
{
    /// <summary>TLV encoding/parsing and the EMV decisions read from the card's tags.</summary>
    public class EmvTlvTests
    {
        [Theory]
        [InlineData(0x5Au, 8, "5A08")]
        [InlineData(0x9F02u, 6, "9F0206")]
        [InlineData(0x9F10u, 200, "9F1081C8")]
        public void GetTlvBytes_and_ParseTlvData_round_trip_short_and_long_tags_and_lengths(uint tag, int length, string header)
        {
            // The value is the bytes 1, 2, ... up to length, so a 200-byte value needs the long
            // length form.
            var value = Enumerable.Range(1, length).Select(i => (byte)i).ToArray();

            var tlv = TlvUtility.GetTlvBytes((EmvTag)tag, value);
            var parsed = TlvUtility.ParseTlvData(tlv);

            // Compares the leading tag and length bytes as uppercase hex. 200 is above 127, so its
            // length is written as 0x81 then 0xC8.
            Assert.Equal(header, string.Concat(tlv.Take(header.Length / 2).Select(b => b.ToString("X2"))));
            Assert.Equal(value, parsed[(EmvTag)tag]);
        }

        [Theory]
        [InlineData(0x00, OfflineProcessingResult.DeclinedOffline)]
        [InlineData(0x40, OfflineProcessingResult.ApprovedOffline)]
        [InlineData(0x80, OfflineProcessingResult.ContinueOnline)]
        [InlineData(-1, OfflineProcessingResult.ContinueOnline)]
        public void CheckOfflineResult_reads_the_cryptogram_type_and_goes_online_without_it(int cid, OfflineProcessingResult expected)
        {
            var tags = new TlvCollection { { EmvTag.ApplicationTransactionCounter, new byte[] { 0, 1 } } };
            if (cid >= 0)
            {
                // Only the top two bits of the cryptogram information data decide: 00 declines,
                // 0x40 approves offline and 0x80 goes online. Setting the low bit shows that the
                // other bits are ignored, and with cid -1 the tag is left out, which also goes
                // online.
                tags.Add(EmvTag.CryptogramInformationData, new[] { (byte)(cid | 0x01) });
            }

            Assert.Equal(expected, EmvUtility.CheckOfflineResult(tags));
        }

        [Theory]
        [InlineData(new byte[] { 0x1E, 0x03, 0x00 }, CvmPerformed.Signature, false)]
        [InlineData(new byte[] { 0x01, 0x00, 0x02 }, CvmPerformed.OfflinePin, true)]
        [InlineData(new byte[] { 0x01, 0x00, 0x01 }, CvmPerformed.None, false)]
        [InlineData(new byte[] { 0x1E, 0x03 }, CvmPerformed.None, false)]
        public void GetCvmPerformed_decodes_the_cvm_results(byte[] cvmResults, CvmPerformed expected, bool pinVerified)
        {
            // The first byte is the method (0x01 offline plaintext PIN, 0x1E signature) and the
            // third is the result (0x02 success, 0x01 failure). A failed PIN and a list shorter
            // than three bytes both give None.
            var tags = new TlvCollection { { EmvTag.CardholderVerificationMethodResults, cvmResults } };

            Assert.Equal(expected, EmvUtility.GetCvmPerformed(tags, out var verified));
            Assert.Equal(pinVerified, verified);
        }
    }
}
