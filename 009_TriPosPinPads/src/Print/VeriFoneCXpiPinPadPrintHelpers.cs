/*
 * Splits receipt text into pieces of at most 500 characters for the CXPI print requests and tells
 * whether a text fits in one piece.
 */
using System.Collections.Generic;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Print
{
    public static class VeriFoneCXpiPinPadPrintHelpers
    {
        /// <summary>
        /// Largest text length sent in one print request; the segment arithmetic below depends on
        /// it.
        /// </summary>
        private const int MaxPrintSegmentLength = 500;

        #region Internal Methods

        public static bool DataFitsInOneRequest(string printData)
        {
            Log.Trace($"CXPI Print - Print job {printData.Length} characters.",
             null, "DataFitsInOneRequest");
            return printData.Length <= MaxPrintSegmentLength;
        }

        public static List<string> GetPrintSegments(string printData)
        {
            var segments = new List<string>();

            int totalNumberOfSegments = GetTotalNumberOfSegments(printData);
            int currentSegmentNumber = 0;
            // Every segment except the last is a full 500 characters.
            while (currentSegmentNumber < totalNumberOfSegments - 1)
            {
                string fullPrintSegment = GetFullPrintSegment(printData, currentSegmentNumber);
                segments.Add(fullPrintSegment);
                currentSegmentNumber++;
            }

            // The last segment takes whatever remains: for 1200 characters, Substring(1000, 200);
            // for 1000, Substring(500, 500). Empty text gives 0 segments, skips the loop and
            // returns one empty segment.
            string lastSegment = printData.Substring(
                currentSegmentNumber * MaxPrintSegmentLength,
                printData.Length - (currentSegmentNumber * MaxPrintSegmentLength));

            segments.Add(lastSegment);

            return segments;
        }

        #endregion

        #region Private Methods

        private static int GetTotalNumberOfSegments(string printData)
        {
            // Ceiling of length / 500: 1200 gives 2 with remainder 200, so 3 segments; 1000 gives
            // exactly 2.
            int totalNumberOfSegments = printData.Length / MaxPrintSegmentLength;
            if (printData.Length % MaxPrintSegmentLength > 0)
            {
                totalNumberOfSegments++;
            }
            return totalNumberOfSegments;
        }

        private static string GetFullPrintSegment(string printData, int currentSegmentNumber)
        {
            string fullPrintSegment =
                printData.Substring(currentSegmentNumber * MaxPrintSegmentLength, MaxPrintSegmentLength);
            return fullPrintSegment;
        }

        #endregion
    }
}
