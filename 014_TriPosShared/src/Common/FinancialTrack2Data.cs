/*
 * Parses track 2 magnetic stripe text into account number, expiration date, service code and
 * discretionary data. The static Parse wraps the raw string and runs the private Parse. That
 * method throws FormatException on empty or over-long data and on a missing or over-long account.
 * Fields are separated by "=" and sit between optional ";" and "?" sentinels. Unlike track 1,
 * there is no name, no format code and no removal of spaces.
 */
using System;
using System.Text;
using TriPos.Shared.Extensions;
namespace TriPos.Shared.Common
{
    public class FinancialTrack2Data : FinancialTrackData
    {
        public const char EndSentinel = '?';

        public const int MaximumDiscretionaryDataLength = 21;

        /// <summary>
        /// Parse checks this limit against the raw string, sentinels included.
        /// </summary>
        public const int MaximumLength = 40;

        public const char Separator = '=';

        public const char StartSentinel = ';';

        public FinancialTrack2Data(string data) : base(data)
        { }

        public static FinancialTrack2Data Parse(string data)
        {
            var track = new FinancialTrack2Data(data);
            track.Parse();
            return track;
        }

        /// <summary>
        ///     Removes the sentinels from the given data.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string RemoveSentinels(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return data;
            }

            var firstDataChar = data[0];
            int index = 0;

            // remove the first and last character only if it is a start and end sentinel
            if (firstDataChar == StartSentinel)
            {
                index = 1;
            }

            int lastDataIndex = data.LastIndexOf(EndSentinel);

            if (lastDataIndex < 0)
            {
                lastDataIndex = data.Length;
            }

            return data.Substring(index, lastDataIndex - index);
        }

        /// <summary>
        /// Example: ";1234567890123=2512101999?" yields account "1234567890123", expiration "2512",
        /// service code "101" and discretionary data "999". Only the first two parts are read, and
        /// extra parts are ignored. Short remainders leave later fields null; for example, "=25"
        /// sets no expiration date.
        /// </summary>
        private void Parse()
        {
            if (string.IsNullOrEmpty(Data))
            {
                throw new FormatException("Track data is null or empty.");
            }

            if (Data.Length > FinancialTrack2Data.MaximumLength)
            {
                throw new FormatException(string.Format(
                    "Track data length ({0}) exceeds track 2 maximum ({1}).",
                    Data.Length,
                    FinancialTrack2Data.MaximumLength));
            }

            // remove the first and last character only if it is a start and end sentinel.
            int index = Data[0] == FinancialTrack2Data.StartSentinel ? 1 : 0;
            int lastDataIndex = Data.LastIndexOf(FinancialTrack2Data.EndSentinel);
            if (lastDataIndex < 0)
            {
                lastDataIndex = Data.Length;
            }

            var dataParts = Data.Substring(index, lastDataIndex - index).Split(
                FinancialTrack2Data.Separator);

            // A ";" anywhere but the first position stays part of the account.
            this.AccountNumber = dataParts[0];

            if (string.IsNullOrEmpty(AccountNumber))
            {
                throw new FormatException("Missing track 2 account.");
            }

            // A 19-digit account passes; a 20-digit account throws.
            if (AccountNumber.Length > FinancialTrackData.MaximumAccountNumberLength)
            {
                throw new FormatException(string.Format(
                    "Track 2 account length ({0}) exceeds maximum ({1}).",
                    AccountNumber.Length,
                    FinancialTrackData.MaximumAccountNumberLength));
            }

            if (dataParts.Length >= 2)
            {
                var nonAccountData = new StringBuilder(dataParts[1]);

                if (nonAccountData.Length >= 4)
                {
                    ExpirationDate = nonAccountData.Substring(0, 4);
                    nonAccountData.Remove(0, 4);

                    if (nonAccountData.Length >= 3)
                    {
                        ServiceCode = nonAccountData.Substring(0, 3);
                        nonAccountData.Remove(0, 3);

                        if (nonAccountData.Length > 0)
                        {
                            DiscretionaryData = nonAccountData.ToString();
                        }
                    }
                }
            }
        }
    }
}
