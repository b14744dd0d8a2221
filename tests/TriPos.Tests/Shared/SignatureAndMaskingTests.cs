/*
 * Checks shared helpers: conversion of pad signature data into 16-bit point pairs, the
 * required-signature test on status codes, masking of card numbers, track 1 parsing and the hiding
 * of a secret header in logged headers. Shorts reads the converted bytes back as 16-bit values in
 * a chosen byte order so point lists can be compared as numbers.
 */
using System.Linq;
using System.Net.Http;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;
using Xunit;

namespace TriPos.Tests.Shared
{
    /// <summary>Signature data decoding, track 1 parsing and the masking of card numbers and secret headers.</summary>
    public class SignatureAndMaskingTests
    {
        /// <summary>
        /// Takes each pair of bytes as a short, the first byte high for big endian and low
        /// otherwise; an odd last byte is dropped by the integer division.
        /// </summary>
        private static short[] Shorts(byte[] data, bool bigEndian) =>
            Enumerable.Range(0, data.Length / 2)
                .Select(i => bigEndian ? (short)(data[2 * i] << 8 | data[2 * i + 1]) : (short)(data[2 * i + 1] << 8 | data[2 * i]))
                .ToArray();

        [Fact]
        public void ConvertAscii3Byte_decodes_absolute_and_relative_points_pen_ups_and_flips_y()
        {
            // Absolute point (100,50), relative move (+3,-2), then 'p' (pen up).
            var data = new byte[] { 96, 44, 38, 66, 32, 95, 62, (byte)'p' };

            // Converted to little endian and read back in the same order.
            var points = Shorts(SignatureUtility.ConvertAscii3Byte(data, bigEndian: false), bigEndian: false);

            Assert.Equal(new short[] { -1, -1, 100, 48, 103, 50, -1, -1 }, points);
        }

        [Fact]
        public void ConvertPoints_reads_the_input_byte_order_writes_the_requested_one_and_drops_a_partial_point()
        {
            // 100 and 50 in little endian, a point of four 0xFF bytes that reads as (-1,-1), and a
            // ninth byte that does not complete a point.
            var littleEndian = new byte[] { 100, 0, 50, 0, 0xFF, 0xFF, 0xFF, 0xFF, 7 };

            // Reads from offset 0 as little-endian points and writes big endian, so Shorts reads
            // the result big endian.
            var result = SignatureUtility.ConvertPoints(littleEndian, 0, SignatureFormat.PointsLittleEndian, bigEndian: true);

            Assert.Equal(new short[] { 100, 50, -1, -1 }, Shorts(result, bigEndian: true));
        }

        [Theory]
        [InlineData(SignatureStatusCodeDto.SignatureRequiredButPromptSuppressedByMerchant, true)]
        [InlineData(SignatureStatusCodeDto.SignatureRequiredPinPadError, true)]
        [InlineData(SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount, false)]
        public void SignatureIsRequired_holds_for_every_required_but_not_captured_code(SignatureStatusCodeDto code, bool required)
        {
            Assert.Equal(required, code.SignatureIsRequired());
        }

        /// <summary>
        /// Strings of four characters or fewer, the empty one included, come back unchanged; the
        /// overload with 0, 4 and '*' must match the default.
        /// </summary>
        [Theory]
        [InlineData("4111111111111111", "************1111")]
        [InlineData("123", "123")]
        [InlineData("", "")]
        public void Mask_keeps_only_the_last_four_digits(string number, string expected)
        {
            Assert.Equal(expected, number.Mask());
            Assert.Equal(expected, number.Mask(0, 4, '*'));
        }

        [Theory]
        [InlineData("%B4111111111111111^DOE/JOHN^2512101?", "4111111111111111")]
        [InlineData("%B6011000000000000004^DOE/JOHN^2512101?", "6011000000000000004")]
        public void Track1_Parse_strips_the_format_code_and_takes_a_19_digit_account(string track, string account)
        {
            // The second case has a 19-digit account, longer than the 16 digits of the first.
            var track1 = FinancialTrack1Data.Parse(track);

            Assert.Equal(account, track1.AccountNumber);
            Assert.Equal("DOE/JOHN", track1.Name);
        }

        [Fact]
        public void Filter_hides_the_account_token_header_in_logged_headers()
        {
            var request = new HttpRequestMessage();
            request.Headers.Add("tp-express-account-token", "SECRET");
            request.Headers.Add("tp-request-id", "42");

            // Filter then ToContent gives the text that would be logged; other headers stay as
            // name=value.
            var content = request.Headers.Filter().ToContent();

            Assert.DoesNotContain("SECRET", content);
            Assert.Contains("tp-request-id=42", content);
        }

        [Fact]
        public void Filter_hides_the_account_token_header_whatever_its_casing()
        {
            // The same header in different casing, so the filter's name match must ignore case.
            var request = new HttpRequestMessage();
            request.Headers.Add("TP-Express-Account-Token", "SECRET");

            Assert.DoesNotContain("SECRET", request.Headers.Filter().ToContent());
        }
    }
}
