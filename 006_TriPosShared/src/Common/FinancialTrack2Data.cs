using System;
using System.Text;
using Newtonsoft.Json;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class encapsulates the data from a Track 2 reading, which is typically a single swipe
	/// of the credit card through an MSR.
	/// </summary>
	public class FinancialTrack2Data : FinancialTrackData
	{
		/// <summary>
		/// The end sentinel, which indicates the end of track 2 data.
		/// </summary>
		public const char EndSentinel = '?';

		/// <summary>
		/// The maximum length of track 2 discretionary data.
		/// </summary>
		public const int MaximumDiscretionaryDataLength = 21;

		/// <summary>
		/// The maximum length of track 2 data, including sentinels.
		/// </summary>
		/// <remarks>
		/// Derived from bitesize * (leading sentinel + account number + separator + expiration date + service code +
		/// discretionary data + trailing sentinel).
		/// </remarks>
		public const int MaximumLength = 40;

		/// <summary>
		/// The data separator, which is found between data elements.
		/// </summary>
		public const char Separator = '=';

		/// <summary>
		/// The start sentinel, which indicates the start of track 2 data.
		/// </summary>
		public const char StartSentinel = ';';

		/// <summary>
		/// Creates a new track 2 instance.
		/// </summary>
		/// <param name="data">The unparsed track data.</param>
		public FinancialTrack2Data(string data) : base(data)
		{
		}

		/// <summary>
		/// Parses track 2 data into an instance of <see cref="FinancialTrack2Data"/>.
		/// </summary>
		/// <param name="data">The un-parsed track data, with or without sentinels.</param>
		public static FinancialTrack2Data Parse(string data)
		{
			FinancialTrack2Data instance = new FinancialTrack2Data(data);

			instance.Parse();

			return instance;
		}

		/// <summary>
		/// Removes sentinels from the track data, if present.
		/// </summary>
		/// <param name="data">The track data with sentinels.</param>
		/// <returns>The track data without sentinels.</returns>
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

			// The last '?' ends the data; with no end sentinel the data runs to the end.
			int end = data.LastIndexOf(EndSentinel);

			if (end < 0)
			{
				end = data.Length;
			}

			return data.Substring(start, end - start);
		}

		/// <summary>
		/// Parses the track data.
		/// </summary>
		void Parse()
		{
			// Check for empty data.
			if (string.IsNullOrEmpty(Data))
			{
				throw new FormatException("Track data is null or empty.");
			}

			// Check length.
			if (Data.Length > MaximumLength)
			{
				throw new FormatException(string.Format("Track data length ({0}) exceeds track 2 maximum ({1}).", Data.Length,
																		MaximumLength));
			}

			// Remove sentinels, if they exist.
			int startIndex = Data[0] == StartSentinel ? 1 : 0;
			int stopIndex = Data.LastIndexOf(EndSentinel);

			if (stopIndex < 0)
			{
				stopIndex = Data.Length;
			}

			string[] tokens = Data.Substring(startIndex, stopIndex - startIndex).Split(Separator);

			// Fetch account number.
			AccountNumber = tokens[0];

			if (string.IsNullOrEmpty(AccountNumber))
			{
				throw new FormatException("Missing track 2 account.");
			}

			// The account number is not trimmed here, unlike track 1, so any spaces count toward
			// the 19-character limit.
			if (AccountNumber.Length > MaximumAccountNumberLength)
			{
				throw new FormatException(string.Format("Track 2 account length ({0}) exceeds maximum ({1}).",
												AccountNumber.Length, MaximumAccountNumberLength));
			}

			// Fetch expiration date, service code, and discretionary data.
			if (tokens.Length >= 2)
			{
				StringBuilder trackData = new StringBuilder(tokens[1]);

				// Fetch expiration date.
				if (trackData.Length >= MaximumExpirationDateLength)
				{
					ExpirationDate = trackData.Substring(0, MaximumExpirationDateLength);
					trackData.Remove(0, MaximumExpirationDateLength);

					// Fetch service code.
					if (trackData.Length >= MaximumServiceCodeLength)
					{
						ServiceCode = trackData.Substring(0, MaximumServiceCodeLength);
						trackData.Remove(0, MaximumServiceCodeLength);

						// Fetch discretionary data.
						if (trackData.Length > 0)
						{
							DiscretionaryData = trackData.ToString();
						}
					}
				}
			}
		}
	}
}
