using System;
using System.Text;
using Newtonsoft.Json;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class encapsulates the data from a Track 1 reading, which is typically a single swipe
	/// of the credit card through an MSR.
	/// </summary>
	public class FinancialTrack1Data : FinancialTrackData
	{
		/// <summary>
		/// The end sentinel, which indicates the end of track 1 data.
		/// </summary>
		public const char EndSentinel = '?';

		/// <summary>
		/// The expected format code for track 1 data.
		/// </summary>
		public const char FormatCode = 'B';

		/// <summary>
		/// The maximum length of track 1 discretionary data.
		/// </summary>
		public const int MaximumDiscretionaryDataLength = 58;

		/// <summary>
		/// The maximum length of track 1 data, including sentinels.
		/// </summary>
		/// <remarks>
		/// Derived from bitesize * (leading sentinel + format + account number + separator + name + separator +
		/// expiration date + service code + discretionary data + trailing sentinel).
		/// </remarks>
		public const int MaximumLength = 79;

		/// <summary>
		/// The data separator, which is found between data elements.
		/// </summary>
		public const char Separator = '^';

		/// <summary>
		/// The start sentinel, which indicates the start of track 1 data.
		/// </summary>
		public const char StartSentinel = '%';

		/// <summary>
		/// Creates a new track 1 instance.
		/// </summary>
		/// <param name="data">The unparsed track data.</param>
		public FinancialTrack1Data(string data) : base(data)
		{
		}

		/// <summary>
		/// Gets or sets the cardholder name.
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// Parses track 1 data into an instance of <see cref="FinancialTrack1Data"/>.
		/// </summary>
		/// <param name="data">The un-parsed track data, with or without sentinels.</param>
		public static FinancialTrack1Data Parse(string data)
		{
			FinancialTrack1Data instance = new FinancialTrack1Data(data);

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

			int start = 0;
			// Uses the last '?', so a '?' inside the data is kept; if no end sentinel is found the
			// data runs to the end of the string.
			int end = data.LastIndexOf(EndSentinel);

			if (end < 0)
			{
				end = data.Length;
			}

			if (data[0] == StartSentinel)
			{
				start = 1;
			}

			// A string that is only "%" gives start 1 and end 1, so the result is empty.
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
				throw new FormatException(string.Format("Track data length ({0}) exceeds track 1 maximum ({1}).", Data.Length,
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
			AccountNumber = tokens[0].Replace(" ", string.Empty);

			if (string.IsNullOrEmpty(AccountNumber))
			{
				throw new FormatException("Missing track 1 account.");
			}

			// The format code is optional; a leading 'B' is stripped before the length check.
			if (AccountNumber[0] == FormatCode)
			{
				AccountNumber = AccountNumber.Substring(1);
			}

			// The length is checked without the format code, so 19 digits after 'B' pass.
			if (AccountNumber.Length > MaximumAccountNumberLength)
			{
				throw new FormatException(string.Format("Track 1 account length ({0}) exceeds maximum ({1}).",
												AccountNumber.Length, MaximumAccountNumberLength));
			}

			// The name is taken without trimming and without a MaximumNameLength check.
			if (tokens.Length >= 2)
			{
				Name = tokens[1];
			}

			// Fetch expiration date, service code, and discretionary data.
			if (tokens.Length >= 3)
			{
				StringBuilder trackData = new StringBuilder(tokens[2]);

				// Fetch expiration date.
				if (trackData.Length >= MaximumExpirationDateLength)
				{
					ExpirationDate = trackData.Substring(0, MaximumExpirationDateLength);
					trackData.Remove(0, MaximumExpirationDateLength);

					if (trackData.Length >= MaximumServiceCodeLength)
					{
						ServiceCode = trackData.Substring(0, MaximumServiceCodeLength);
						trackData.Remove(0, MaximumServiceCodeLength);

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
