/*
 * Builds the S03 command that configures signature capture as one fixed-width string with no
 * separators. In order, it writes begin timeout, complete timeout, the erase-on-pen-down flag, the
 * endianness flag, resolution, the mode character and the flash flag. Validate accepts only the
 * eight mode characters declared as constants. The timeouts and resolution are not checked.
 */
using TriPos.PinPads.Common;
using System;
using TriPos.Shared.Extensions;
using System.Text;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class GetSigCapParamsRequest : RequestBase
    {
        /// <summary>
        /// Each mode fills the single mode position of the command. Any other char fails Validate.
        /// </summary>
        public const char SignatureModeRaw = '0';
        public const char SignatureModeDPITIFFile100 = '1';
        public const char SignatureModeDPITIFFile200 = '2';
        public const char SignatureModeDPITIFFile300 = '3';
        public const char SignatureModeDPITIFFile400 = '4';
        public const char SignatureModeThreeByteASCII = '5';
        public const char SignatureModeWindowsBMP = '6';
        public const char SignatureModeRealTimeSigcap = 'R';

        private const string Command = "S03";

        public int SignatureBeginTimeout { get; set; } = 60;
        public int SignatureCompleteTimeout { get; set; } = 60;
        public bool DisplayModeEraseOnFirstPenDown { get; set; }
        public bool IsLittleEndian { get; set; }
        public int Resolution { get; set; } = 300;
        public char SignatureMode { get; set; } = SignatureModeRaw;
        public bool FileSavedInFlash { get; set; }

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();

            builder.Append(Command);
            // Timeouts and resolution are padded to three digits. With all defaults the command is
            // S030600600030000: 060, 060, 0, 0, 300, '0', 0.
            builder.Append(SignatureBeginTimeout.ToString("000"));
            builder.Append(SignatureCompleteTimeout.ToString("000"));
            // The booleans go out as 1 or 0 via Convert.ToInt32, one character each.
            builder.Append(Convert.ToInt32(DisplayModeEraseOnFirstPenDown));
            builder.Append(Convert.ToInt32(IsLittleEndian));
            // A resolution or timeout above 999 produces more than three digits and moves every
            // later position.
            builder.Append(Resolution.ToString("000"));
            builder.Append(SignatureMode);
            builder.Append(Convert.ToInt32(FileSavedInFlash));

            return builder.ToASCIIBytes();
        }

        public override bool Validate()
        {
            return SignatureMode == SignatureModeRaw ||
                   SignatureMode == SignatureModeDPITIFFile100 ||
                   SignatureMode == SignatureModeDPITIFFile200 ||
                   SignatureMode == SignatureModeDPITIFFile300 ||
                   SignatureMode == SignatureModeDPITIFFile400 ||
                   SignatureMode == SignatureModeThreeByteASCII ||
                   SignatureMode == SignatureModeWindowsBMP ||
                   SignatureMode == SignatureModeRealTimeSigcap;
        }
    }
}
