/*
 * Maps a card account number to a brand name by looking up the number's length combined with its
 * leading digits in tables that the static constructor builds once. Each Add...Ranges method
 * writes keys formed by Key, which joins the PAN length and a prefix, so length 16 with prefix 4
 * becomes "164". Get and IsUnionPay rebuild the same kind of key from the first one to six
 * characters of the input and stop at the first hit. A second table, filled only by the UnionPay
 * ranges, lets IsUnionPay recognise numbers that Get reports under the Discover name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TriPos.Pipeline.Common
{
    public static class CardLogo
    {
        public const string Visa = "Visa";
        public const string Mastercard = "Mastercard";
        public const string Amex = "Amex";
        public const string Discover = "Discover";
        /// <summary>
        /// UnionPay and PayPal hold the same string as Discover, so Get returns "Discover" for
        /// cards in those ranges; UnionPayTrueLogo is a separate name stored only in the
        /// UnionPayLogo table.
        /// </summary>
        public const string UnionPay = Discover;
        public const string PayPal = Discover;
        public const string DinersClub = "Diners Club";
        public const string Jcb = "JCB";
        public const string Interac = "Interac";
        public const string Other = "Other";
        public const string UnionPayTrueLogo = "Union Pay";
        public const string Wex = "Wright Express";
        public const string Voyager = "Voyager";

        /// <summary>
        /// Keys are the PAN length followed by the prefix digits, and values are the brand name
        /// that Get returns.
        /// </summary>
        private static readonly Dictionary<string, string> Logos;
        /// <summary>
        /// Holds only the UnionPay keys, in the same key format as Logos; IsUnionPay checks whether
        /// a key is present and never reads the stored value.
        /// </summary>
        private static readonly Dictionary<string, string> UnionPayLogo;

        /// <summary>
        /// This is both the longest prefix that Get and IsUnionPay try and the shortest account
        /// number they accept.
        /// </summary>
        private const int MaxBinLength = 6;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so a range that repeats an existing
        /// length-and-prefix key makes this constructor throw and leaves the class unusable for the
        /// rest of the process; a new range must use keys not already added.
        /// </summary>
        static CardLogo()
        {
            Logos = new Dictionary<string, string>();
            UnionPayLogo = new Dictionary<string, string>();

            AddVisaRanges();
            AddMasterCardRanges();
            AddAmexRanges();
            AddDiscoverRanges();
            AddPayPalRanges();
            AddDinersClubRanges();
            AddJcbRanges();
            AddUnionPayRanges();
            AddInteracRanges();
            AddWexRanges();
            AddVoyagerRanges();
        }

        private static void AddVisaRanges()
        {
            Logos.Add(Key(16, 4), Visa);
            Logos.Add(Key(17, 4), Visa);
            Logos.Add(Key(18, 4), Visa);
            Logos.Add(Key(19, 4), Visa);
        }

        private static void AddMasterCardRanges()
        {
            // Enumerable.Range takes a start and a count, so Range(16, 4) gives lengths 16 to 19
            // and Range(2221, 9) gives prefixes 2221 to 2229; each listed prefix is added once for
            // each of the four lengths.
            var panLengths = Enumerable.Range(16, 4);
            var bins = new List<int>();
            bins.AddRange(Enumerable.Range(51, 5));
            bins.AddRange(Enumerable.Range(2221, 9));
            bins.AddRange(Enumerable.Range(223, 7));
            bins.AddRange(Enumerable.Range(23, 4));
            bins.AddRange(Enumerable.Range(270, 2));
            bins.AddRange(Enumerable.Range(2720, 1));
            bins.AddRange(Enumerable.Range(679999, 1));

            foreach (var panLength in panLengths)
            {
                foreach (var bin in bins)
                {
                    Logos.Add(Key(panLength, bin), Mastercard);
                }
            }
        }

        private static void AddAmexRanges()
        {
            Logos.Add(Key(15, 34), Amex);
            Logos.Add(Key(15, 37), Amex);
        }

        private static void AddDiscoverRanges()
        {
            var bins = new List<int>();
            // Prefixes of different digit counts are mixed, and each is matched against exactly
            // that many leading digits, e.g. Range(60112, 3) adds the five-digit prefixes 60112 to
            // 60114. The ranges skip 601104, 650600 and 650610, which AddPayPalRanges adds, so Add
            // never sees those keys twice.
            bins.AddRange(Enumerable.Range(601100, 4));
            bins.AddRange(Enumerable.Range(601105, 5));
            bins.AddRange(Enumerable.Range(60112, 3));
            bins.AddRange(Enumerable.Range(601174, 1));
            bins.AddRange(Enumerable.Range(601177, 3));
            bins.AddRange(Enumerable.Range(601186, 4));
            bins.AddRange(Enumerable.Range(60119, 1));
            bins.AddRange(Enumerable.Range(644, 6));
            bins.AddRange(Enumerable.Range(6500, 6));
            bins.AddRange(Enumerable.Range(650601, 9));
            bins.AddRange(Enumerable.Range(650611, 9));
            bins.AddRange(Enumerable.Range(65062, 8));
            bins.AddRange(Enumerable.Range(6507, 3));
            bins.AddRange(Enumerable.Range(651, 9));

            // Each prefix is registered for lengths 16 and 19 only, so a 17- or 18-digit number in
            // these ranges is reported as Other unless another brand's key matches it.
            foreach (var bin in bins)
            {
                Logos.Add(Key(16, bin), Discover);
                Logos.Add(Key(19, bin), Discover);
            }
        }

        private static void AddPayPalRanges()
        {
            // Only the 16-digit length is added for these three prefixes, and they are stored
            // under the Discover string.
            Logos.Add(Key(16, 601104), Discover);
            Logos.Add(Key(16, 650600), Discover);
            Logos.Add(Key(16, 650610), Discover);
        }

        private static void AddDinersClubRanges()
        {
            Logos.Add(Key(16, 300), DinersClub);
            Logos.Add(Key(16, 301), DinersClub);
            Logos.Add(Key(16, 302), DinersClub);
            Logos.Add(Key(16, 303), DinersClub);
            Logos.Add(Key(16, 304), DinersClub);
            Logos.Add(Key(16, 305), DinersClub);
            Logos.Add(Key(16, 3095), DinersClub);
            // This is the one 14-digit entry; the other Diners Club prefixes apply only at length
            // 16.
            Logos.Add(Key(14, 36), DinersClub);
            Logos.Add(Key(16, 38), DinersClub);
            Logos.Add(Key(16, 39), DinersClub);
        }

        private static void AddJcbRanges()
        {
            Logos.Add(Key(16, 3528), Jcb);
            Logos.Add(Key(16, 3529), Jcb);
            Logos.Add(Key(16, 353), Jcb);
            Logos.Add(Key(16, 354), Jcb);
            Logos.Add(Key(16, 355), Jcb);
            Logos.Add(Key(16, 356), Jcb);
            Logos.Add(Key(16, 357), Jcb);
            Logos.Add(Key(16, 358), Jcb);
        }

        private static void AddInteracRanges()
        {
            Logos.Add(Key(16, 4506), Interac);
            Logos.Add(Key(16, 1967), Interac);
            Logos.Add(Key(13, 12), Interac);
        }

        private static void AddUnionPayRanges()
        {
            var bins = new List<int>();
            bins.AddRange(Enumerable.Range(622126, 4));
            bins.AddRange(Enumerable.Range(62213, 7));
            bins.AddRange(Enumerable.Range(6222, 7));
            bins.AddRange(Enumerable.Range(62290, 2));
            bins.AddRange(Enumerable.Range(622920, 6));
            bins.AddRange(Enumerable.Range(624, 3));
            bins.AddRange(Enumerable.Range(6282, 7));
            bins.AddRange(Enumerable.Range(621094, 1));

            // Each prefix goes into Logos as Discover and into UnionPayLogo as Union Pay, for
            // lengths 16 and 19, so Get and IsUnionPay cover the same numbers.
            foreach (var bin in bins)
            {
                Logos.Add(Key(16, bin), Discover);
                Logos.Add(Key(19, bin), Discover);
                UnionPayLogo.Add(Key(16, bin), UnionPayTrueLogo);
                UnionPayLogo.Add(Key(19, bin), UnionPayTrueLogo);
            }
        }

        private static void AddWexRanges()
        {

            // Wright express 
            Logos.Add(Key(16, 690046), "Wright Express");
            Logos.Add(Key(17, 690046), "Wright Express");
            Logos.Add(Key(18, 690046), "Wright Express");
            Logos.Add(Key(19, 690046), "Wright Express");

            Logos.Add(Key(16, 707138), "Wright Express");
            Logos.Add(Key(17, 707138), "Wright Express");
            Logos.Add(Key(18, 707138), "Wright Express");
            Logos.Add(Key(19, 707138), "Wright Express");
        }

        private static void AddVoyagerRanges()
        {

            Logos.Add(Key(16, 7088), "Voyager");
            Logos.Add(Key(17, 7088), "Voyager");
            Logos.Add(Key(18, 7088), "Voyager");
            Logos.Add(Key(19, 7088), "Voyager");
           
        }

        /// <summary>
        /// Both overloads produce the same string for a numeric prefix and for its digit text, so
        /// keys built from ints at start-up match keys built from substrings in Get.
        /// </summary>
        private static string Key(int panLength, int bin)
        {
            return Key(panLength, bin.ToString());
        }

        private static string Key(int panLength, string bin)
        {
            return $"{panLength}{bin}";
        }
        /// <summary>
        /// Tries prefixes from one character up to six and returns the brand of the first key
        /// found, so the shortest matching prefix wins. For a 16-digit number starting 51, "161"
        /// and "165" miss and "1651" returns Mastercard. Input that is null, empty, shorter than
        /// six characters or unmatched returns Other, and the characters are not checked to be
        /// digits.
        /// </summary>
        public static string Get(string acccountNumber)
        {
            if (string.IsNullOrEmpty(acccountNumber) || acccountNumber.Length < MaxBinLength)
            {
                return Other;
            }

            int panLength = acccountNumber.Length;
            for (int i = 1; i <= MaxBinLength; i++)
            {
                var bin = acccountNumber.Substring(0, i);
                var key = Key(panLength, bin);
                if (Logos.ContainsKey(key))
                {
                    return Logos[key];
                }
            }
            return Other;
        }

        /// <summary>
        /// Walks the same prefixes as Get but checks UnionPayLogo, returning true on the first hit
        /// and false for null, empty, short or unmatched input.
        /// </summary>
        public static bool IsUnionPay(string acccountNumber)
        {
            if (string.IsNullOrEmpty(acccountNumber) || acccountNumber.Length < MaxBinLength)
            {
                return false;
            }

            int panLength = acccountNumber.Length;
            for (int i = 1; i <= MaxBinLength; i++)
            {
                var bin = acccountNumber.Substring(0, i);
                var key = Key(panLength, bin);
                if (UnionPayLogo.ContainsKey(key))
                {
                    return true;
                }
            }

            return false;
        }

    }
}
