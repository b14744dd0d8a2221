/*
 * Defines the track 3 sentinels and a helper that strips them from raw track text.
 */
namespace TriPos.Shared.Common
{
    public class FinancialTrack3Data : FinancialTrackData
    {
        public const char EndSentinel = '?';
        public const char StartSentinel = ';';

        public FinancialTrack3Data(string data)
            : base(data)
        {
        }

        public static string RemoveSentinels(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return data;
            }

            char character = data[0];
            int start = 0;
            if (character == StartSentinel)
            {
                start = 1;
            }

            int end = data.LastIndexOf(EndSentinel);
            if (end < 0)
            {
                end = data.Length;
            }

            // Drops a leading ';' and everything from the last '?' on, including any trailing
            // character: ";123?X" gives "123". Null or empty input is returned as is.
            return data.Substring(start, end - start);
        }
    }
}
