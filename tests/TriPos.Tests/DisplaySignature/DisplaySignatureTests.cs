/*
 * Drives the signature viewer window directly. Its private base64 sample of little-endian (X, Y)
 * points is read by reflection. The test then re-encodes the sample as big-endian and in the ASCII
 * 3-byte format, selects each format in the combo box, and feeds the bytes to ConvertData. It
 * checks the decoded points and that every scaled point fits inside the drawing panel. Other tests
 * check that preview scaling reaches the panel's last row, and that SaveSignature writes a BMP
 * whose size is the signature span plus padding on each side. The tests create real forms, so they
 * need a display.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Window = DisplaySignature.DisplaySignature;

namespace TriPos.Tests.DisplaySignature
{
    /// <summary>The signature viewer (005); Windows Forms under Mono needs a display (xvfb-run).</summary>
    public class DisplaySignatureTests
    {
        /// <summary>
        /// Reads the window's private sample field by name and base64-decodes it.
        /// </summary>
        private static byte[] Sample(Window window) => Convert.FromBase64String((string)Field(window, "sampleSignatureByteDataPointsLittleEndian"));

        /// <summary>
        /// Reads a private instance field by reflection, so renaming that field breaks these
        /// helpers.
        /// </summary>
        private static object Field(Window window, string name) => typeof(Window).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);

        /// <summary>
        /// Projects SignaturePoint values to tuples, so point arrays can be compared structurally
        /// with Assert.Equal.
        /// </summary>
        private static (short X, short Y)[] Points(Window window, string field) => ((SignaturePoint[])Field(window, field)).Select(p => (p.X, p.Y)).ToArray();

        /// <summary>The sample's points as (X, Y) shorts, read little-endian; -1/-1 is a pen-up.</summary>
        private static (short X, short Y)[] SamplePoints(byte[] data) =>
            Enumerable.Range(0, data.Length / 4).Select(i => (BitConverter.ToInt16(data, i * 4), BitConverter.ToInt16(data, i * 4 + 2))).ToArray();

        [Theory]
        [InlineData("PointsLittleEndian")]
        [InlineData("PointsBigEndian")]
        [InlineData("Ascii3Byte")]
        public void ConvertData_decodes_the_sample_in_each_format_to_the_points_drawn(string format)
        {
            using var window = new Window();
            var sample = Sample(window);
            var expected = SamplePoints(sample);
            // Drawn points are the sample without its -1/-1 pen-ups.
            var drawn = expected.Where(p => p.X != -1).ToArray();
            byte[] data = sample;
            if (format == "PointsBigEndian")
            {
                // Swaps each byte pair (index 0 takes byte 1, index 1 takes byte 0, and so on),
                // turning every little-endian short into big-endian.
                data = sample.Select((b, i) => sample[i ^ 1]).ToArray();
            }
            else if (format == "Ascii3Byte")
            {
                // Pen-up is 'p', a point after a pen-up is a 4-byte absolute point, the rest are 3-byte relative moves;
                // the decoder flips Y within the signature's range.
                data = EncodeAscii3Byte(expected);
                // The Y flip is y' = maxY - y + minY. With minY 10 and maxY 50, y = 20 becomes 40,
                // so the flipped points keep the same range. Pen-ups stay as they are.
                int minY = drawn.Min(p => p.Y), maxY = drawn.Max(p => p.Y);
                expected = expected.Select(p => p.X == -1 ? p : (p.X, (short)(maxY - p.Y + minY))).ToArray();
            }

            ((ComboBox)window.Controls.Find("comboBoxFormat", true)[0]).SelectedItem = format;
            // ConvertData decodes according to the format currently selected in the combo box, so
            // the selection must be set first.
            window.ConvertData(data);

            Assert.Equal(expected, Points(window, "signaturePoints"));
            var panel = window.Controls.Find("panel1", true)[0];
            var scaled = Points(window, "scaledSignaturePoints").Where(p => p.X != -1).ToArray();
            // Pen-ups stay -1 after scaling and are filtered out, so the remaining count must
            // equal the drawn count.
            Assert.Equal(drawn.Length, scaled.Length);
            // Every scaled point must fall within the panel, counting 0 up to Width-1 and
            // Height-1.
            Assert.All(scaled, p => Assert.True(p.X >= 0 && p.X < panel.Width && p.Y >= 0 && p.Y < panel.Height));
        }

        [Fact]
        public void Preview_draws_the_stroke_on_the_signatures_maximum_Y_on_the_panels_last_row()
        {
            using var window = new Window();
            ((ComboBox)window.Controls.Find("comboBoxFormat", true)[0]).SelectedItem = "Ascii3Byte";

            // Two strokes in a 100x50 span; the first lies on the span's maximum Y once the decoder flips Y.
            window.ConvertData(Convert.FromBase64String("YCEhMiwgQCAmInBgISc0Jlw3"));

            var panel = window.Controls.Find("panel1", true)[0];
            // The largest scaled Y equals Height-1, the panel's bottom row. Pen-ups at -1 cannot
            // raise the maximum.
            Assert.Equal(panel.Height - 1, Points(window, "scaledSignaturePoints").Max(p => p.Y));
        }

        [Fact]
        public void SaveSignature_writes_a_bmp_of_the_signature_span_plus_padding()
        {
            using var window = new Window();
            using var temp = new TempFolder();
            var drawn = SamplePoints(Sample(window)).Where(p => p.X != -1).ToArray();
            ((ComboBox)window.Controls.Find("comboBoxFormat", true)[0]).SelectedItem = "PointsLittleEndian";

            window.ConvertData(Sample(window));
            // A padding of 10 is added on each side, so the expected width and height are the span
            // plus 20.
            window.SaveSignature(temp.File("signature.bmp"), 10);

            using var bitmap = new Bitmap(temp.File("signature.bmp"));
            Assert.Equal(drawn.Max(p => p.X) - drawn.Min(p => p.X) + 20, bitmap.Width);
            Assert.Equal(drawn.Max(p => p.Y) - drawn.Min(p => p.Y) + 20, bitmap.Height);
            // A BMP file begins with the two bytes "BM".
            Assert.Equal(new byte[] { (byte)'B', (byte)'M' }, File.ReadAllBytes(temp.File("signature.bmp")).Take(2));
        }

        /// <summary>
        /// Absolute point: first byte is '`' plus bits 9-10 of X (shifted left by 2) and of Y; then
        /// ' ' plus bits 3-8 of X, ' ' plus bits 3-8 of Y, and ' ' plus the low 3 bits of X and Y
        /// packed. For (100, 20) this gives '`', ',', '"', 'D'. Relative move: the same last three
        /// bytes, built from the 9-bit deltas.
        /// </summary>
        private static byte[] EncodeAscii3Byte(IEnumerable<(short X, short Y)> points)
        {
            var bytes = new List<byte>();
            (short X, short Y)? previous = null;
            foreach (var (x, y) in points)
            {
                // A pen-up is written as 'p', and clearing previous makes the next point absolute.
                if (x == -1) { bytes.Add((byte)'p'); previous = null; continue; }
                if (previous == null)
                {
                    bytes.AddRange(new[] { (byte)('`' + (((x >> 9) & 3) << 2 | ((y >> 9) & 3))), (byte)(' ' + ((x >> 3) & 63)), (byte)(' ' + ((y >> 3) & 63)), (byte)(' ' + ((x & 7) << 3 | (y & 7))) });
                }
                else
                {
                    // Masking to 9 bits stores negative deltas in two's complement, so -3 becomes
                    // 509 and its high part is 63, written as '_'.
                    int dx = (x - previous.Value.X) & 0x1FF, dy = (y - previous.Value.Y) & 0x1FF;
                    bytes.AddRange(new[] { (byte)(' ' + (dx >> 3)), (byte)(' ' + (dy >> 3)), (byte)(' ' + ((dx & 7) << 3 | (dy & 7))) });
                }
                previous = (x, y);
            }
            return bytes.ToArray();
        }
    }
}
