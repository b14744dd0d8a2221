/*
 * Decodes Base64 text typed into the form into signature stroke points, then draws them on a panel
 * or saves them as a BMP file. The display and save buttons both call ProcessInput, which decodes
 * the text and passes the bytes to ConvertData. ConvertData picks a decoder from the format chosen
 * in the combo box, fills the raw point array and its bounding box, and then builds a copy scaled
 * to the panel. The paint handler draws the scaled copy, and SaveSignature draws the raw points. A
 * line is drawn only between two consecutive points that are both not pen-up, so pen-up markers
 * split the strokes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DisplaySignature
{
    public partial class DisplaySignature : Form
    {
        /// <summary>
        /// Value names match the combo box item strings; ComboBoxFormat_SelectedIndexChanged maps
        /// one to the other by text.
        /// </summary>
        public enum SignatureFormat
        {
            Ascii3Byte, PointsBigEndian, PointsLittleEndian
        }

        #region Fields
        /// <summary>
        /// Bounding box of the non-pen-up points from the last conversion, used by scaling, saving
        /// and the Ascii3Byte Y flip.
        /// </summary>
        private SignaturePoint maximumSignaturePoint;
        private SignaturePoint minimumSignaturePoint;
        /// <summary>
        /// Panel-space copy of signaturePoints, rebuilt by ConvertData each time the raw points
        /// change.
        /// </summary>
        private SignaturePoint[] scaledSignaturePoints;
        private SignatureFormat signatureFormat;
        private SignaturePoint[] signaturePoints;
        /// <summary>
        /// Base64 sample loaded by the populate button together with the PointsLittleEndian format.
        /// </summary>
        private readonly string sampleSignatureByteDataPointsLittleEndian =
            "/////5EBgQSSAX4EkgF7BJQBdgSWAW8EmAFpBJwBXASfAVMEpQE+BKgBMQSwARQEtwHzA7sB4QPDAbwDywGZA9EBewPWAWQD2AFbA9wBUgPfAVID4QFWA+QBZAPpAXoD6wGIA+4BlwP1AbgD/AHZAwAC6QMIAgcEDwIgBBICKgQYAjcEGwI7BB4CPAQjAjkEJwItBCkCJAQrAhkELwL+AzIC3gM0AswDNwKrAzwCkQNCAoEDSgKAA08ChgNVApADYgKvA3EC2gOAAgoEhwIiBJUCTgSbAmEEoQJyBKwCigSwApEEtAKUBLsCjwTBAnsEwwJtBMYCSwTHAjcEyAIjBMoC/gPNAt8DzwLVA9ICzQPZAsgD3gLLA+MC0APvAuID/AL4AwIDBAQJAw8EFQMiBB8DLAQnAy0ELAMjBC4DGgQvAxAEMAP3AzED3wMzA8wDOQPFAz0DxgNJA9MDWgPrA2MD+QN2AxgEfwMnBJADPwSXA0cEngNMBKcDTgSqA0oErQNFBLIDOAS3AyoEuwMlBMUDIATMAyAE1AMjBP////8=";
        /// <summary>
        /// Text of the selected combo item; ProcessInput treats an empty value as no format chosen
        /// yet.
        /// </summary>
        private string format = string.Empty;
        #endregion Fields

        #region Constructor
        public DisplaySignature()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Methods private
        /// <summary>
        /// Both Points formats share one decoder, which reads the endianness from signatureFormat.
        /// </summary>
        public void ConvertData(byte[] data)
        {
            switch (signatureFormat)
            {
                case SignatureFormat.Ascii3Byte:
                    ConvertAscii3Byte(data);
                    break;

                case SignatureFormat.PointsBigEndian:
                case SignatureFormat.PointsLittleEndian:
                    ConvertPoints(data, 0);
                    break;

                default:
                    signaturePoints = null;
                    break;
            }

            // The scaled copy is computed here rather than while painting, so it reflects the
            // panel size at conversion time.
            scaledSignaturePoints = signaturePoints == null ? null : ScalePoints();
        }
        public void SaveSignature(string fileName, int padding)
        {
            if (signaturePoints != null)
            {
                // The size is the span plus padding on each side: padding 10 with min (100,150)
                // and max (400,250) gives a 320x120 bitmap.
                var bitmap = new Bitmap(
                    maximumSignaturePoint.X - minimumSignaturePoint.X + padding * 2,
                    maximumSignaturePoint.Y - minimumSignaturePoint.Y + padding * 2
                );

                var graphics = Graphics.FromImage(bitmap);

                graphics.Clear(Color.White);

                var pen = new Pen(Color.Red, 1.5f);

                // Starting from a pen-up point means the first real point only becomes the anchor
                // and draws no line.
                var previousSignaturePoint = SignaturePoint.PenUp;

                foreach (var signaturePoint in signaturePoints)
                {
                    if (!signaturePoint.IsPenUp && !previousSignaturePoint.IsPenUp)
                    {
                        // Subtracting the minimum and adding the padding moves point (100,150) to
                        // (10,10) in the example above.
                        int x1 = previousSignaturePoint.X - minimumSignaturePoint.X + padding;

                        int y1 = previousSignaturePoint.Y - minimumSignaturePoint.Y + padding;

                        int x2 = signaturePoint.X - minimumSignaturePoint.X + padding;

                        int y2 = signaturePoint.Y - minimumSignaturePoint.Y + padding;

                        graphics.DrawLine(pen, x1, y1, x2, y2);
                    }

                    previousSignaturePoint = signaturePoint;
                }

                // Raw, unscaled points are drawn, so the file keeps the input's native resolution
                // and not the panel's.
                bitmap.Save(fileName, ImageFormat.Bmp);

                labelSave.Text = "Image saved successfully: " + fileName;
            }
        }
        /// <summary>
        /// Decodes a printable-byte stream: 'p' marks pen-up, a byte from '`' to 'o' starts a
        /// 4-byte absolute point, and any other byte starts a 3-byte relative point.
        /// </summary>
        private void ConvertAscii3Byte(byte[] data)
        {
            // Cleared first so an exception partway through leaves no stale points from an earlier
            // decode.
            signaturePoints = null;

            var points = new List<SignaturePoint>();

            // Extreme sentinels ensure the first real point overwrites both corners.
            minimumSignaturePoint = new SignaturePoint(short.MaxValue, short.MaxValue);
            maximumSignaturePoint = new SignaturePoint(short.MinValue, short.MinValue);

            var previousSignaturePoint = SignaturePoint.Empty;

            for (var i = 0; i < data.Length; i++)
            {
                if (data[i] == 'p')
                {
                    points.Add(SignaturePoint.PenUp);

                    // A relative point that follows a pen-up is added to SignaturePoint.Empty.
                    previousSignaturePoint = SignaturePoint.Empty;
                }
                else if ((data[i] >= '`') && (data[i] <= 'o'))
                {
                    // 11-bit coordinates: bits 2-3 of the lead byte give X bits 9-10, bits 0-1
                    // give Y bits 9-10, bytes two and three give bits 3-8, and byte four packs the
                    // low three bits of both.
                    if ((data.Length - i) < 4) throw new Exception("Invalid input data");

                    // Example: 'e','!','"','+' gives x = 512|8|1 = 521 and y = 512|16|3 = 531.
                    int x = (((data[i] - '`') & 0x0c) << 7) | ((data[i + 1] - ' ') << 3) | (((data[i + 3] - ' ') & 0x38) >> 3);
                    int y = (((data[i] - '`') & 0x03) << 9) | ((data[i + 2] - ' ') << 3) | (((data[i + 3] - ' ') & 0x07));
                    previousSignaturePoint = new SignaturePoint((short)x, (short)y);
                    // Skips the three operand bytes; the loop's own increment moves past the lead
                    // byte.
                    i += 3;

                    // Makes the list open with a pen-up marker.
                    if (points.Count == 0) points.Add(SignaturePoint.PenUp);

                    points.Add(new SignaturePoint(previousSignaturePoint.X, previousSignaturePoint.Y));

                    SetMinMaxSignaturePoint(previousSignaturePoint);
                }
                else
                {
                    // X is built from the first byte and bits 3-5 of the third, and Y from the
                    // second byte and bits 0-2 of the third.
                    if ((data.Length - i) < 3) throw new Exception("Invalid input data");

                    short x = (short)(((data[i] - ' ') << 3) | (((data[i + 2] - ' ') & 0x38) >> 3));
                    // Shifting left 7 then arithmetically right 7 sign-extends the 9-bit value to
                    // the range -256..255; 511 becomes -1.
                    x = (short)((short)(x << 7) >> 7);
                    i++;

                    short y = (short)(((data[i] - ' ') << 3) | ((data[i + 1] - ' ') & 0x07));
                    y = (short)((short)(y << 7) >> 7);
                    i++;

                    // Deltas accumulate, so each relative point depends on every point decoded
                    // since the last absolute point or pen-up.
                    previousSignaturePoint.X += x;
                    previousSignaturePoint.Y += y;

                    if (points.Count == 0) points.Add(SignaturePoint.PenUp);

                    points.Add(new SignaturePoint(previousSignaturePoint.X, previousSignaturePoint.Y));

                    SetMinMaxSignaturePoint(previousSignaturePoint);
                }
            }

            signaturePoints = points.ToArray();

            // Mirrors Y within its range as y' = max - y + min, so with min 100 and max 400 the
            // value 150 becomes 350; min and max are unchanged.
            foreach (var point in signaturePoints)
            {
                if (!point.IsPenUp) point.Y = (short)(maximumSignaturePoint.Y - point.Y + minimumSignaturePoint.Y);
            }
        }
        /// <summary>
        /// Reads fixed-size records of the marshalled SignaturePoint size from startIndex; a
        /// trailing partial record is skipped.
        /// </summary>
        private void ConvertPoints(byte[] data, int startIndex)
        {
            signaturePoints = null;

            var points = new List<SignaturePoint>();

            minimumSignaturePoint = new SignaturePoint(short.MaxValue, short.MaxValue);
            maximumSignaturePoint = new SignaturePoint(short.MinValue, short.MinValue);

            var point = SignaturePoint.Empty;

            for (var i = startIndex; i < data.Length; i += Marshal.SizeOf(typeof(SignaturePoint)))
            {
                if ((data.Length - i) >= Marshal.SizeOf(typeof(SignaturePoint)))
                {
                    point = new SignaturePoint(data, i, (signatureFormat == SignatureFormat.PointsBigEndian));

                    points.Add(point);

                    // Pen-up records stay in the list but are kept out of the bounding box.
                    if (!point.IsPenUp) SetMinMaxSignaturePoint(point);
                }
            }

            signaturePoints = points.ToArray();
        }
        /// <summary>
        /// Clears the previous error first so a successful run leaves no old message on screen.
        /// </summary>
        private void ProcessInput()
        {
            ExceptionMessage.Text = string.Empty;
            var input = textBoxByteArray.Text;
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(format))
            {
                throw new Exception("Format and Byte Data cannot be empty");
            }
            // Invalid Base64 throws FormatException, which the button handlers show in
            // ExceptionMessage.
            var data = Convert.FromBase64String(input);

            ConvertData(data);
        }
        /// <summary>
        /// Re-reads and re-decodes the input on every save, so the file matches the current text
        /// and format, not what was last displayed.
        /// </summary>
        private void SaveSignatureImage_Click(object sender, EventArgs e)
        {
            var filepath = textBoxFilepath.Text;
            try
            {
                ProcessInput();
                SaveSignature(filepath, 10);
            }
            catch (Exception ex)
            {
                ExceptionMessage.Text = ex.Message;
            }
        }
        /// <summary>
        /// Returns an empty array when signaturePoints is null.
        /// </summary>
        private SignaturePoint[] ScalePoints()
        {
            var scaledSignaturePoints = new List<SignaturePoint>();

            if (signaturePoints != null)
            {
                // The smaller of the width and height ratios wins, so the whole signature fits
                // while keeping its aspect. The span is scaled to the panel's last pixel: with the
                // 405x187 panel and a 300x100 span, the ratios are 404/300 and 186/100, so 1.35 is used.
                double scale = (panel1.Width - 1) / (double)(maximumSignaturePoint.X - minimumSignaturePoint.X);
                if (scale > ((panel1.Height - 1) / (double)(maximumSignaturePoint.Y - minimumSignaturePoint.Y)))
                {
                    scale = (panel1.Height - 1) / (double)(maximumSignaturePoint.Y - minimumSignaturePoint.Y);
                }

                foreach (var signaturePoint in signaturePoints)
                {
                    if (signaturePoint.IsPenUp)
                    {
                        scaledSignaturePoints.Add(signaturePoint);
                    }
                    else
                    {
                        // Points are shifted so the minimum lands at 0 and then rounded: with min
                        // (100,150) and scale 404/300, point (250,250) maps to (202,135).
                        scaledSignaturePoints.Add(new SignaturePoint(
                            Convert.ToInt16(Math.Round((signaturePoint.X - minimumSignaturePoint.X) * scale)),
                            Convert.ToInt16(Math.Round((signaturePoint.Y - minimumSignaturePoint.Y) * scale))
                        ));
                    }
                }
            }

            return scaledSignaturePoints.ToArray();
        }
        private void SetMinMaxSignaturePoint(SignaturePoint signaturePoint)
        {
            if (signaturePoint.X > maximumSignaturePoint.X) maximumSignaturePoint.X = signaturePoint.X;
            if (signaturePoint.X < minimumSignaturePoint.X) minimumSignaturePoint.X = signaturePoint.X;

            if (signaturePoint.Y > maximumSignaturePoint.Y) maximumSignaturePoint.Y = signaturePoint.Y;
            if (signaturePoint.Y < minimumSignaturePoint.Y) minimumSignaturePoint.Y = signaturePoint.Y;
        }
        /// <summary>
        /// The paint handler; it draws either the converted signature or a placeholder.
        /// </summary>
        private void SignaturePanelPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(Color.White), 0, 0, panel1.Width - 1, panel1.Height - 1);

            // With nothing decoded, a red cross from corner to corner marks the empty panel.
            if ((signaturePoints == null) || (signaturePoints.Length == 0))
            {
                var penRedLine = new Pen(Color.Red, 1.0f);
                e.Graphics.DrawLine(penRedLine, new Point(0, 0), new Point(panel1.Width - 1, panel1.Height - 1));
                e.Graphics.DrawLine(penRedLine, new Point(0, panel1.Height - 1), new Point(panel1.Width - 1, 0));
            }
            else
            {
                var penSignature = new Pen(Color.Red, 1.5f);
                var previousSignaturePoint = SignaturePoint.PenUp;

                // Uses the scaled copy; the null check above reads signaturePoints because
                // ConvertData sets both arrays together.
                foreach (var signaturePoint in scaledSignaturePoints)
                {
                    if (!signaturePoint.IsPenUp && !previousSignaturePoint.IsPenUp)
                    {
                        e.Graphics.DrawLine(penSignature, previousSignaturePoint.X, previousSignaturePoint.Y,
                                                          signaturePoint.X, signaturePoint.Y);
                    }

                    previousSignaturePoint = signaturePoint;
                }
            }
        }
        #endregion Methods private

        private void ButtonDisplayImage_Click(object sender, EventArgs e)
        {
            try
            {
                ProcessInput();
                // Refresh repaints the panel at once, so SignaturePanelPaint draws the newly
                // scaled points.
                panel1.Refresh();
            }
            catch (Exception ex)
            {
                ExceptionMessage.Text = ex.Message;
            }
        }

        private void ButtonPopulateTestData_Click(object sender, EventArgs e)
        {
            try
            {
                textBoxByteArray.Text = sampleSignatureByteDataPointsLittleEndian;
                // Setting SelectedIndex raises SelectedIndexChanged, which sets format and
                // signatureFormat for the next ProcessInput.
                comboBoxFormat.SelectedIndex = comboBoxFormat.FindStringExact("PointsLittleEndian");
            }
            catch (Exception ex)
            {
                ExceptionMessage.Text = ex.Message;
            }
        }

        private void ComboBoxFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo has no text entry of its own, so format always matches one of the three
            // items listed in the Designer.
            format = comboBoxFormat.SelectedItem.ToString();
            switch (format)
            {
                case "Ascii3Byte":
                    signatureFormat = SignatureFormat.Ascii3Byte;
                    break;
                case "PointsBigEndian":
                    signatureFormat = SignatureFormat.PointsBigEndian;
                    break;
                case "PointsLittleEndian":
                    signatureFormat = SignatureFormat.PointsLittleEndian;
                    break;
                default:
                    // Clearing the raw points makes the panel show the placeholder cross the next
                    // time it paints.
                    signaturePoints = null;
                    break;
            }
        }
    }
}
