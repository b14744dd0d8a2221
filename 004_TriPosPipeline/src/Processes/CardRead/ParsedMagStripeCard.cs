/*
 * Parses raw track 1 and track 2 strings once, at construction, and answers the account number and
 * expiration from whichever track parsed, preferring track 2 over track 1.
 */
using System;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Processes.CardRead
{
    public class ParsedMagStripeCard : ParsedCard
    {
        /// <summary>
        /// Either field is null when its track failed to parse with a FormatException.
        /// </summary>
        private readonly FinancialTrack1Data track1;
        private readonly FinancialTrack2Data track2;

        public ParsedMagStripeCard(string track1, string track2)
        {
            this.track1 = ParseAsFinancialTrack1Data(track1);
            this.track2 = ParseAsFinancialTrack2Data(track2);
        }

        /// <summary>
        /// Only FormatException is caught and turned into null; any other exception from Parse
        /// propagates out of the constructor.
        /// </summary>
        private FinancialTrack1Data ParseAsFinancialTrack1Data(string candidateTrack1)
        {
            try
            {
                return FinancialTrack1Data.Parse(candidateTrack1);
            }
            catch (FormatException) { /* Do nothing */}

            return null;
        }

        private FinancialTrack2Data ParseAsFinancialTrack2Data(string candidateTrack2)
        {
            try
            {
                return FinancialTrack2Data.Parse(candidateTrack2);
            }
            catch (FormatException) { /* Do nothing */}

            return null;
        }

        /// <summary>
        /// Falls back from track 2 to track 1, and returns an empty string rather than null when
        /// neither track parsed.
        /// </summary>
        public override string GetAccountNumber()
        {
            if (track2 != null)
                return track2.AccountNumber;

            if (track1 != null)
                return track1.AccountNumber;

            return String.Empty;
        }

        public override string GetExpiration()
        {
            if (track2 != null)
                return track2.ExpirationDate;

            if (track1 != null)
                return track1.ExpirationDate;

            return String.Empty;
        }
    }
}
