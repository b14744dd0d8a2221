/*
 * Maps a numeric barcode symbology code to a display name. The Names array is indexed by the
 * SymbologyCode value, so Name reads Names[(int)Code], and the array and the enum must stay
 * aligned position by position. Codes 14 and 18 have placeholder names in the array and no enum
 * member. Adding a symbology means appending a name here at the same index as its new enum value.
 */
using System;

namespace TriPos.Shared.Common
{
    public class BarcodeSymbology
    {
        /// <summary>
        /// Index i holds the name for code i, covering indexes 0 through 77. The "*** N/A ***"
        /// entries at 14 and 18 fill the gaps so the later names keep their positions.
        /// </summary>
        public static readonly string[] Names =
        {
            /* 00 */ "All Symbologies",
            /* 01 */ "EAN-13",
            /* 02 */ "EAN-8",
            /* 03 */ "UPC-A",
            /* 04 */ "UPC-E",
            /* 05 */ "EAN-13 + 2",
            /* 06 */ "EAN-8 + 2",
            /* 07 */ "UPC-A + 2",
            /* 08 */ "UPC-E + 2",
            /* 09 */ "EAN-13 + 5",
            /* 10 */ "EAN-8 + 5",
            /* 11 */ "UPC-A + 5",
            /* 12 */ "UPC-E + 5",
            /* 13 */ "Code 39",
            /* 14 */ "*** N/A ***",
            /* 15 */ "2 of 5 Interleaved",
            /* 16 */ "2 of 5 Standard",
            /* 17 */ "2 of 5 Matrix",
            /* 18 */ "*** N/A ***",
            /* 19 */ "CodaBar",
            /* 20 */ "Ames Code",
            /* 21 */ "MSI",
            /* 22 */ "Plessey",
            /* 23 */ "Code 128",
            /* 24 */ "Code 16k",
            /* 25 */ "Code 93",
            /* 26 */ "Code 11",
            /* 27 */ "Telepen",
            /* 28 */ "Code 49",
            /* 29 */ "Code 39 Italian CPI",
            /* 30 */ "Codablock A",
            /* 31 */ "Codablock F",
            /* 32 */ "Codablock 256",
            /* 33 */ "PDF417",
            /* 34 */ "GS1-128",
            /* 35 */ "ISBT 128",
            /* 36 */ "MicroPDF",
            /* 37 */ "GS1 DataBar Omni",
            /* 38 */ "GS1 DataBar Limited",
            /* 39 */ "GS1 DataBar Expanded",
            /* 40 */ "Data Matrix",
            /* 41 */ "QR Code",
            /* 42 */ "GS1 DataBar Omni Dir Composite (CC-A)",
            /* 43 */ "GS1 DataBar",
            /* 44 */ "GS1 DataBar Expanded Composite (CC-A)",
            /* 45 */ "GS1 Composite/GS1 128 Composite (CC-A)",
            /* 46 */ "EAN-13 Composite (CC-A)",
            /* 47 */ "EAN-8 Composite (CC-A)",
            /* 48 */ "UPC-A Composite (CC-A)",
            /* 49 */ "UPC-E Composite (CC-A)",
            /* 50 */ "GS1 DataBar Omni Dir Composite (CC-B)",
            /* 51 */ "GS1 DataBar Limited Composite (CC-B)",
            /* 52 */ "GS1 DataBar Expanded Composite (CC-B)",
            /* 53 */ "GS1 Composite GS1 128 Composite (CC-B)",
            /* 54 */ "EAN-13 Composite (CC-B)",
            /* 55 */ "EAN-8 Composite (CC-B)",
            /* 56 */ "UPC-A Composite (CC-B)",
            /* 57 */ "UPC-E Composite (CC-B)",
            /* 58 */ "GS1 Composite GS1 128 Composite (CC-C)",
            /* 59 */ "ISBN",
            /* 60 */ "Postnet",
            /* 61 */ "Planet",
            /* 62 */ "BPO",
            /* 63 */ "Canada Post",
            /* 64 */ "Australian Post",
            /* 65 */ "Japan Post",
            /* 66 */ "Dutch Post",
            /* 67 */ "China Post",
            /* 68 */ "Korean Post",
            /* 69 */ "TLC39",
            /* 70 */ "Trioptic",
            /* 71 */ "ISMN",
            /* 72 */ "ISSN",
            /* 73 */ "Aztec",
            /* 74 */ "Sweden Post",
            /* 75 */ "Infomail",
            /* 76 */ "Multicode",
            /* 77 */ "Incomplete Multicode"
        };

        /// <summary>
        /// Negative codes, including Unknown (-1), return "Unknown". Codes 0 through 77 index the
        /// array; for example, Code39 (13) gives "Code 39" and QRCode (41) gives "QR Code".
        /// </summary>
        public string Name => Code >= 0 ? Names[(int)Code] : "Unknown";

        /// <summary>
        /// An unassigned Code holds 0, which is AllSymbologies and not Unknown.
        /// </summary>
        public SymbologyCode Code { get; set; }

        /// <summary>
        /// The values are consecutive rather than single bits, so OR-ing two of them produces a
        /// different code. For example, EAN13 (1) | EAN8 (2) = 3, which is UPCA.
        /// </summary>
        [Flags]
        public enum SymbologyCode
        {
            /// <summary>
            /// -1 is the value BarcodeRead sets in its constructor and the only member that Name
            /// reports as "Unknown".
            /// </summary>
            Unknown = -1,
            /// <summary>
            /// 0 is the enum's default, so any SymbologyCode field that is never set reads as
            /// AllSymbologies.
            /// </summary>
            AllSymbologies = 0,
            EAN13 = 1,
            EAN8 = 2,
            UPCA = 3,
            UPCE = 4,
            EAN13_2 = 5,
            EAN8_2 = 6,
            UPCA_2 = 7,
            UPCE_2 = 8,
            EAN13_5 = 9,
            EAN8_5 = 10,
            UPCA_5 = 11,
            UPCE_5 = 12,
            Code39 = 13,
            /// <summary>
            /// 14 is skipped, matching the placeholder at that index in Names.
            /// </summary>
            Interleaved_2_of_5 = 15,
            Standard_2_of_5 = 16,
            Matrix_2_of_5 = 17,
            /// <summary>
            /// 18 is skipped, matching the placeholder at that index in Names.
            /// </summary>
            CodaBar = 19,
            AmesCode = 20,
            MSI = 21,
            Plessey = 22,
            Code128 = 23,
            Code16k = 24,
            Code93 = 25,
            Code11 = 26,
            Telepen = 27,
            Code49 = 28,
            Code39_ItalianCPI = 29,
            CodablockA = 30,
            CodablockF = 31,
            Codablock256 = 32,
            PDF417 = 33,
            GS1_128 = 34,
            ISBT128 = 35,
            MicroPDF = 36,
            GS1_DataBarOmni = 37,
            GS1_DataBarLimited = 38,
            GS1_DataBarExpanded = 39,
            DataMatrix = 40,
            QRCode = 41,
            GS1_DataBar_Omni_Dir_Composite_CC_A = 42,
            GS1_DataBar = 43,
            GS1_DataBar_Expanded_Composite_CC_A = 44,
            GS1_Composite_GS1_128_Composite_CC_A = 45,
            EAN_13_Composite_CC_A = 46,
            EAN_8_Composite_CC_A = 47,
            UPC_A_Composite_CC_A = 48,
            UPC_E_Composite_CC_A = 49,
            GS1_DataBar_Omni_Dir_Composite_CC_B = 50,
            GS1_DataBar_Limited_Composite_CC_B = 51,
            GS1_DataBar_Expanded_Composite_CC_B = 52,
            GS1_Composite_GS1_128_Composite_CC_B = 53,
            EAN_13_Composite_CC_B = 54,
            EAN_8_Composite_CC_B = 55,
            UPC_A_Composite_CC_B = 56,
            UPC_E_Composite_CC_B = 57,
            GS1_Composite_GS1_128_Composite_CC_C = 58,
            ISBN = 59,
            Postnet = 60,
            Planet = 61,
            BPO = 62,
            CanadaPost = 63,
            AustralianPost = 64,
            JapanPost = 65,
            DutchPost = 66,
            ChinaPost = 67,
            KoreanPost = 68,
            TLC39 = 69,
            Trioptic = 70,
            ISMN = 71,
            ISSN = 72,
            Aztec = 73,
            SwedenPost = 74,
            Infomail = 75,
            Multicode = 76,
            IncompleteMulticode = 77,

            /// <summary>
            /// Takes the implicit value 78, the next number after IncompleteMulticode.
            /// </summary>
            None,
        }
    }
}
