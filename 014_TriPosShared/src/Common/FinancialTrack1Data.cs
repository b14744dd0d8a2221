/*
 * Parses track 1 magnetic stripe text into account number, cardholder name, expiration date,
 * service code and discretionary data. The static Parse wraps the raw string and fills the fields
 * through the private Parse. That method throws FormatException on empty or over-long data and on
 * a missing or over-long account. Fields are separated by "^" and sit between optional "%" and "?"
 * sentinels. RemoveSentinels returns the inner text without parsing it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using TriPos.Shared.Extensions;
namespace TriPos.Shared.Common
{
    public class FinancialTrack1Data : FinancialTrackData
    {
        public string Name { get; protected set; }

        public const char EndSentinel = '?';

        public const char FormatCode = 'B';

        public const int MaximumDiscretionaryDataLength = 58;
        /// <summary>
        /// Parse checks this limit against the raw string with its sentinels included. So 79
        /// characters that include both sentinels leave 77 characters of content.
        /// </summary>
        public const int MaximumLength = 79;

        public const char Separator = '^';

        public const char StartSentinel = '%';

        public FinancialTrack1Data(string data)
            : base(data)
        { }

        public static FinancialTrack1Data Parse(string data)
        {
            var track = new FinancialTrack1Data(data);
            track.Parse();
            return track;
        }

        /// <summary>
        /// Example: "%B1234567890123^NAME/X^2512101XYZ?" gives account "1234567890123", name
        /// "NAME/X", expiration "2512", service code "101" and discretionary data "XYZ". Fields are
        /// filled in order and stop at the first piece that is too short, so later fields stay
        /// null. Text after the last "?" is dropped.
        /// </summary>
        private void Parse()
        {
            if (string.IsNullOrEmpty(Data))
            {
                throw new FormatException("Track data is null or empty.");
            }

            if (Data.Length > FinancialTrack1Data.MaximumLength)
            {
                throw new FormatException(string.Format(
                    "Track data length ({0}) exceeds track 1 maximum ({1}).",
                    Data.Length,
                    FinancialTrack1Data.MaximumLength));
            }

            // remove the first and last character only if it is a start and end sentinel.
            int index = Data[0] == FinancialTrack1Data.StartSentinel ? 1 : 0;
            int lastDataIndex = Data.LastIndexOf(FinancialTrack1Data.EndSentinel);
            if (lastDataIndex < 0)
            {
                lastDataIndex = Data.Length;
            }

            // Split keeps empty pieces. For example, "B123^^2512" still yields three parts, with
            // an empty name.
            var dataParts = Data.Substring(index, lastDataIndex - index).Split(
                FinancialTrack1Data.Separator);

            // Spaces are stripped before the length checks, so a spaced account counts only its
            // digits.
            AccountNumber = dataParts[0].Replace(" ", string.Empty);

            if (string.IsNullOrEmpty(AccountNumber))
            {
                throw new FormatException("Missing track 1 account.");
            }

            // Only a leading "B" is dropped; any other first character stays in the account
            // number.
            if (AccountNumber[0] == FinancialTrack1Data.FormatCode)
            {
                AccountNumber = AccountNumber.Substring(1);
            }

            // The limit is tested after the format code is removed, so a 'B' plus 19 digits
            // passes.
            if (AccountNumber.Length > FinancialTrackData.MaximumAccountNumberLength)
            {
                throw new FormatException(string.Format(
                    "Track 1 account length ({0}) exceeds maximum ({1}).",
                    AccountNumber.Length,
                    FinancialTrackData.MaximumAccountNumberLength));
            }

            if (dataParts.Length >= 2)
            {
                Name = dataParts[1];
            }

            if (dataParts.Length >= 3)
            {
                var nonAccountData = new StringBuilder(dataParts[2]);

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

        /// <summary>
        /// Unlike Parse, this removes the start sentinel only when an end sentinel is also found.
        /// "%ABC?" and "ABC?" both give "ABC", but "%ABC" is returned unchanged. Null or empty
        /// input comes back as it is.
        /// </summary>
        public static string RemoveSentinels(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return data;
            }

            int startTrim = 0;
            int endTrim = data.LastIndexOf(FinancialTrack1Data.EndSentinel);

            if (endTrim < 0)
            {
                endTrim = data.Length;
            }
            else if (data[0] == FinancialTrack1Data.StartSentinel)
            {
                startTrim = 1;
            }

            return data.Substring(startTrim, endTrim - startTrim);
        }
    }
}
