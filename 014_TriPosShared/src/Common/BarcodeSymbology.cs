/*
 * Maps a numeric barcode symbology code to a display name. Code holds a SymbologyCode value, and
 * Name uses that value directly as an index into the static Names array. The array's order must
 * therefore track the enum values one for one, including placeholder slots for numbers the enum
 * skips. Unknown (-1) is the only negative member and gets a fixed "Unknown" string instead of an
 * array lookup.
 */
using System;

namespace TriPos.Shared.Common
{
    public class BarcodeSymbology
    {
        /// <summary>
        /// Derived from Code on every read and never cached, so setting Code changes Name at once.
        /// </summary>
        public string Name
        {
            get
            {
                // Negative codes cannot index the array, so they fall through to the fixed string
                // below; AllSymbologies (0) is not negative and maps to the first entry.
                if ((int)Code >= 0)
                {
                    // Example: Code128 is 0x17, which is 23, and Names[23] is "Code 128"; ISBN is
                    // 0x3B, which is 59, and Names[59] is "ISBN".
                    return Names[(int)Code];
                }

                return "Unknown";
            }
        }

        /// <summary>
        /// Accepts any value, including an integer cast that the enum does not name, and Name
        /// passes it straight to the lookup.
        /// </summary>
        public SymbologyCode Code { get; set; }

        [Flags]
        public enum SymbologyCode
        {
            /// <summary>
            /// The only negative member, so the only one that Name answers without touching Names.
            /// </summary>
            Unknown = -1,
            AllSymbologies = 0x00,
            EAN13 = 0x01,
            EAN8 = 0x02,
            UPCA = 0x03,
            UPCE = 0x04,
            EAN13_2 = 0x05,
            EAN8_2 = 0x06,
            UPCA_2 = 0x07,
            UPCE_2 = 0x08,
            EAN13_5 = 0x09,
            EAN8_5 = 0x0A,
            UPCA_5 = 0x0B,
            UPCE_5 = 0x0C,
            Code39 = 0x0D,
            /// <summary>
            /// 0x0E has no member, so Names[14] holds a "*** N/A ***" placeholder that keeps later
            /// entries aligned.
            /// </summary>
            Interleaved_2_of_5 = 0x0F,
            Standard_2_of_5 = 0x10,
            Matrix_2_of_5 = 0x11,
            /// <summary>
            /// 0x12 is skipped as well, and Names[18] is the matching placeholder.
            /// </summary>
            CodaBar = 0x13,
            AmesCode = 0x14,
            MSI = 0x15,
            Plessey = 0x16,
            Code128 = 0x17,
            Code16k = 0x18,
            Code93 = 0x19,
            Code11 = 0x1A,
            Telepen = 0x1B,
            Code49 = 0x1C,
            Code39_ItalianCPI = 0x1D,
            CodablockA = 0x1E,
            CodablockF = 0x1F,
            Codablock256 = 0x20,
            PDF417 = 0x21,
            GS1_128 = 0x22,
            ISBT128 = 0x23,
            MicroPDF = 0x24,
            GS1_DataBarOmni = 0x25,
            GS1_DataBarLimited = 0x26,
            GS1_DataBarExpanded = 0x27,
            DataMatrix = 0x28,
            QRCode = 0x29,
            GS1_DataBar_Omni_Dir_Composite_CC_A = 0x2A,
            GS1_DataBar = 0x2B,
            GS1_DataBar_Expanded_Composite_CC_A = 0x2C,
            GS1_Composite_GS1_128_Composite_CC_A = 0x2D,
            EAN_13_Composite_CC_A = 0x2E,
            EAN_8_Composite_CC_A = 0x2F,
            UPC_A_Composite_CC_A = 0x30,
            UPC_E_Composite_CC_A = 0x31,
            GS1_DataBar_Omni_Dir_Composite_CC_B = 0x32,
            GS1_DataBar_Limited_Composite_CC_B = 0x33,
            GS1_DataBar_Expanded_Composite_CC_B = 0x34,
            GS1_Composite_GS1_128_Composite_CC_B = 0x35,
            EAN_13_Composite_CC_B = 0x36,
            EAN_8_Composite_CC_B = 0x37,
            UPC_A_Composite_CC_B = 0x38,
            UPC_E_Composite_CC_B = 0x39,
            GS1_Composite_GS1_128_Composite_CC_C = 0x3A,
            ISBN = 0x3B,
            Postnet = 0x3C,
            Planet = 0x3D,
            BPO = 0x3E,
            CanadaPost = 0x3F,
            AustralianPost = 0x40,
            JapanPost = 0x41,
            DutchPost = 0x42,
            ChinaPost = 0x43,
            KoreanPost = 0x44,
            TLC39 = 0x45,
            Trioptic = 0x46,
            ISMN = 0x47,
            ISSN = 0x48,
            Aztec = 0x49,
            SwedenPost = 0x4A,
            Infomail = 0x4B,
            Multicode = 0x4C,
            IncompleteMulticode = 0x4D,
        }

        /// <summary>
        /// Indexed by code value, from AllSymbologies at 0 to IncompleteMulticode at 0x4D (77),
        /// which gives 78 entries. Inserting, removing or reordering an entry shifts the name of
        /// every later code. A new enum member needs its name placed at exactly its numeric
        /// position.
        /// </summary>
        public static readonly string[] Names = new string[] { 
            "All Symbologies",
            "EAN-13",
            "EAN-8",
            "UPC-A",
            "UPC-E",
            "EAN-13 + 2",
            "EAN-8 + 2",
            "UPC-A + 2",
            "UPC-E + 2",
            "EAN-13 + 5",
            "EAN-8 + 5",
            "UPC-A + 5",
            "UPC-E + 5",
            "Code 39",
            "*** N/A ***",
            "2 of 5 Interleaved",
            "2 of 5 Standard",
            "2 of 5 Matrix",
            "*** N/A ***",
            "CodaBar",
            "Ames Code",
            "MSI",
            "Plessey",
            "Code 128",
            "Code 16k",
            "Code 93",
            "Code 11",
            "Telepen",
            "Code 49",
            "Code 39 Italian CPI",
            "Codablock A",
            "Codablock F",
            "Codablock 256",
            "PDF417",
            "GS1-128",
            "ISBT 128",
            "MicroPDF",
            "GS1 DataBar Omni",
            "GS1 DataBar Limited",
            "GS1 DataBar Expanded",
            "Data Matrix",
            "QR Code",
            "GS1 DataBar Omni Dir Composite (CC-A)",
            "GS1 DataBar",
            "GS1 DataBar Expanded Composite (CC-A)",
            "GS1 Composite/GS1 128 Composite (CC-A)",
            "EAN-13 Composite (CC-A)",
            "EAN-8 Composite (CC-A)",
            "UPC-A Composite (CC-A)",
            "UPC-E Composite (CC-A)",
            "GS1 DataBar Omni Dir Composite (CC-B)",
            "GS1 DataBar Limited Composite (CC-B)",
            "GS1 DataBar Expanded Composite (CC-B)",
            "GS1 Composite GS1 128 Composite (CC-B)",
            "EAN-13 Composite (CC-B)",
            "EAN-8 Composite (CC-B)",
            "UPC-A Composite (CC-B)",
            "UPC-E Composite (CC-B)",
            "GS1 Composite GS1 128 Composite (CC-C)",
            "ISBN",
            "Postnet",
            "Planet",
            "BPO",
            "Canada Post",
            "Australian Post",
            "Japan Post",
            "Dutch Post",
            "China Post",
            "Korean Post",
            "TLC39",
            "Trioptic",
            "ISMN",
            "ISSN",
            "Aztec",
            "Sweden Post",
            "Infomail",
            "Multicode",
            "Incomplete Multicode",
        };
    }
}
