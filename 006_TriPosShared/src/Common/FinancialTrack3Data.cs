using System;
using Newtonsoft.Json;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class encapsulates the data from a Track 3 reading, which is typically a single swipe
	/// of the credit card through an MSR.
	/// </summary>
	public class FinancialTrack3Data : FinancialTrackData
	{
		/// <summary>
		/// The end sentinel, which indicates the end of track 3 data.
		/// </summary>
		public const char EndSentinel = '?';

		/// <summary>
		/// The start sentinel, which indicates the start of track 3 data.
		/// </summary>
		public const char StartSentinel = ';';

		/// <summary>
		/// Creates a new track 3 instance.
		/// </summary>
		/// <param name="data">The unparsed track data.</param>
		public FinancialTrack3Data(string data) : base(data)
		{
		}

		/// <summary>
		/// Removes sentinels from the track data, if present.
		/// </summary>
		/// <param name="data">The track data with sentinels.</param>
		/// <returns>The track data without sentinels.</returns>
		public static string RemoveSentinels(string data)
		{
			// Null or empty input is returned unchanged.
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

			// The last '?' is the end sentinel; text after it is dropped. Without one, the data
			// runs to the end of the string.
			int end = data.LastIndexOf(EndSentinel);

			if (end < 0)
			{
				end = data.Length;
			}

			return data.Substring(start, end - start);
		}
	}
}
