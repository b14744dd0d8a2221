using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TriPos.Shared.Exceptions;

namespace TriPos.Pipeline.Processes.Transactions.BinLookup
{
    /// <summary>
    /// One row of the BIN table, keyed by PAN length, BIN length and BIN, with flags stored per BIN
    /// length so merged rows keep which length each flag came from.
    /// </summary>
    public class BinEntry
    {
        /// <summary>
        /// While compressed, the effective BIN length is capped at this, so a 9-digit BIN reads as
        /// length 6 and Bin keeps only its first 6 digits, zero-padded to 12.
        /// </summary>
        private const int MaxBinLengthForEncryptedCard = 6;

        private readonly int originalBinLength;
        private readonly string originalBin;
        /// <summary>
        /// Starts true, so every entry is matched on at most 6 digits until Uncompress is called.
        /// </summary>
        private bool compressed = true;

        /// <summary>
        /// Lightweight constructor for no-data bin entries (ie, ones built to simulate no BIN found)
        /// </summary>
        public BinEntry(int panLength, int binLength, string bin)
        {
            // No network and no flags, so BinFlags is None and IsNonFinancial is false; Uncompress
            // on such an entry throws.
            Networks = new HashSet<string>();
            PanLength = panLength;
            originalBinLength = binLength;
            originalBin = bin;
        }

        public BinEntry(int panLength, int binLength, string bin, string network, BinFlag binFlags, char durbinBinIndicator)
        {
            PanLength = panLength;
            originalBinLength = binLength;
            originalBin = bin;

            Networks = new HashSet<string> { network };
            DurbinBinIndicator = durbinBinIndicator;

            InitializeBinFlags(binLength, binFlags);
        }

        /// <summary>
        /// BIN lengths 2 to 6 share one slot; any other length, including 0, 1 or above 12, throws,
        /// so the table only accepts lengths 2 to 12.
        /// </summary>
        private void InitializeBinFlags(int binLength, BinFlag binFlags)
        {
            switch (binLength)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    BinFlagsForBinLength0to6 = binFlags;
                    break;
                case 7:
                    BinFlagsForBinLength7 = binFlags;
                    break;
                case 8:
                    BinFlagsForBinLength8 = binFlags;
                    break;
                case 9:
                    BinFlagsForBinLength9 = binFlags;
                    break;
                case 10:
                    BinFlagsForBinLength10 = binFlags;
                    break;
                case 11:
                    BinFlagsForBinLength11 = binFlags;
                    break;
                case 12:
                    BinFlagsForBinLength12 = binFlags;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("Found unsupported bin length: {0}", binLength));
            }
        }

        /// <summary>
        /// Return the BIN associated with the entry.
        /// </summary>
        public string Bin => originalBin.Substring(0, BinLength).PadRight(totalWidth: 12, paddingChar: '0');

        /// <summary>
        /// All the BIN Flags set for this entry.
        /// </summary>
        public BinFlag BinFlags => BinFlagsForBinLength0to6 | BinFlagsForBinLength7to12;

        /// <summary>
        /// Bin flags that can be requested using a  bin length from 0 to 6.
        /// </summary>
        public BinFlag BinFlagsForBinLength0to6 { get; set; }

        /// <summary>
        /// Bin flags that can be requested using a bin length of 7.
        /// </summary>
        public BinFlag BinFlagsForBinLength7 { get; set; }

        /// <summary>
        /// Bin flags that can be requested using a bin length of 8.
        /// </summary>
        public BinFlag BinFlagsForBinLength8 { get; set; }

        /// <summary>
        /// Bin flags that can be requested using a bin length of 9.
        /// </summary>
        public BinFlag BinFlagsForBinLength9 { get; set; }

        /// <summary>
        /// Bin flags that can be requested using a bin length of 10.
        /// </summary>
        public BinFlag BinFlagsForBinLength10 { get; set; }

        /// <summary>
        /// Bin flags that can be requested using a bin length of 11.
        /// </summary>
        public BinFlag BinFlagsForBinLength11 { get; set; }

        /// <summary>
        /// Bin flags that can be requested using a bin length of 12.
        /// </summary>
        public BinFlag BinFlagsForBinLength12 { get; set; }

        /// <summary>
        /// Bin flags that can be requested using a bin length from 7 to 12.
        /// </summary>
        public BinFlag BinFlagsForBinLength7to12 { get { return BinFlagsForBinLength7 | BinFlagsForBinLength8 | BinFlagsForBinLength9 | BinFlagsForBinLength10 | BinFlagsForBinLength11 | BinFlagsForBinLength12; } }

        /// <summary>
        /// Stop limiting this entry to the first 6 digits of the bin used for encrypted cards,
        /// so that #BIN uses the full original bin length.
        /// </summary>
        public bool Uncompress()
        {
            // Only pure gift card entries may leave the 6-digit form; an entry with any other
            // flag, or gift plus another flag, stays compressed.
            if (!IsNonFinancial)
            {
                throw new AttemptToUncompressFinancialBinEntryException("Only non-financial bin entries should be uncompressed.");
            }

            compressed = false;
            // True only when the visible BIN actually changes, for example an original length of 8
            // now yields an 8-digit Bin and a new Key; a length of 6 or less changes nothing.
            return originalBinLength > MaxBinLengthForEncryptedCard; //Only return whether this entry should be sent again if it was originally longer than 6 digits
        }

        /// <summary>
        /// Exact equality, not a bit test: GiftCard combined with any other flag counts as
        /// financial.
        /// </summary>
        public bool IsNonFinancial => BinFlags == BinFlag.GiftCard;

        public int BinLength
        {
            // Example: originalBinLength 9 gives 6 while compressed and 9 after Uncompress;
            // originalBinLength 4 gives 4 either way.
            get { return compressed ? Math.Min(MaxBinLengthForEncryptedCard, originalBinLength): originalBinLength; }
        }

        public char DurbinBinIndicator { get; set; }

        public HashSet<string> Networks { get; set; }

        /// <summary>
        /// Two-digit PAN length, two-digit BIN length, then the 12-character Bin; for PAN 16, BIN
        /// length 6 and BIN 411111, this is "1606411111000000". The key changes when the entry is
        /// uncompressed.
        /// </summary>
        public string Key => string.Format("{0:D2}{1:D2}{2}", this.PanLength, this.BinLength, this.Bin);

        public int PanLength { get; private set; }

        /// <summary>
        /// Caret-separated dump of every field, with each per-length flag slot written as its
        /// integer value.
        /// </summary>
        public string ToShortString()
        {
            StringBuilder output = new StringBuilder();

            output.Append(PanLength.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'));
            output.Append("^");
            output.Append(BinLength.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'));
            output.Append("^");
            output.Append(Bin);
            output.Append("^");
            output.Append(string.Join(",", Networks));
            output.Append("^");
            output.Append(DurbinBinIndicator);
            output.Append("^");
            output.Append((Int32)BinFlagsForBinLength0to6);
            output.Append("^");
            output.Append((Int32)BinFlagsForBinLength7);
            output.Append("^");
            output.Append((Int32)BinFlagsForBinLength8);
            output.Append("^");
            output.Append((Int32)BinFlagsForBinLength9);
            output.Append("^");
            output.Append((Int32)BinFlagsForBinLength10);
            output.Append("^");
            output.Append((Int32)BinFlagsForBinLength11);
            output.Append("^");
            output.Append((Int32)BinFlagsForBinLength12);

            return output.ToString();
        }

        /// <summary>
        /// Fixed-width record built from the combined flags as Y/N columns in a set order; the
        /// Networks.First call throws if the set is empty, as it is for entries from the
        /// lightweight constructor.
        /// </summary>
        public override string ToString()
        {
            StringBuilder output = new StringBuilder();

            output.Append(BinLength.ToString(CultureInfo.InvariantCulture).PadLeft(2,'0'));
            output.Append(PanLength.ToString(CultureInfo.InvariantCulture).PadLeft(2,'0'));
            output.Append(Bin);
            output.Append(Networks.First());
            output.Append(BinFlagToChar(BinFlag.DebitCard));
            output.Append(BinFlagToChar(BinFlag.CheckCard));
            output.Append(BinFlagToChar(BinFlag.CreditCard));
            output.Append(BinFlagToChar(BinFlag.GiftCard));
            output.Append(BinFlagToChar(BinFlag.CommercialCard));
            output.Append(BinFlagToChar(BinFlag.FleetCard));
            output.Append(BinFlagToChar(BinFlag.PrepaidCard));
            output.Append(BinFlagToChar(BinFlag.HsaFsaAccount));
            output.Append(BinFlagToChar(BinFlag.PinlessBillPay));
            output.Append(BinFlagToChar(BinFlag.Ebt));
            output.Append(BinFlagToChar(BinFlag.WicBin));
            output.Append(BinFlagToChar(BinFlag.InternationalBin));
            output.Append(DurbinBinIndicator);

            return output.ToString();
        }

        private char BinFlagToChar(BinFlag value)
        {
            if ((BinFlags & value) == BinFlag.None)
            {
                return 'N';
            }
            
            return 'Y';
        }

        /// <summary>
        /// Merge with values from a BinEntry
        /// </summary>
        public void Merge(BinEntry value)
        {
            // Flags are ORed slot by slot and networks unioned, so merging only adds and never
            // clears; PAN length, BIN and Durbin indicator keep this entry's values.
            BinFlagsForBinLength0to6|=value.BinFlagsForBinLength0to6;
            BinFlagsForBinLength7|=value.BinFlagsForBinLength7;
            BinFlagsForBinLength8|=value.BinFlagsForBinLength8;
            BinFlagsForBinLength9|=value.BinFlagsForBinLength9;
            BinFlagsForBinLength10|=value.BinFlagsForBinLength10;
            BinFlagsForBinLength11|=value.BinFlagsForBinLength11;
            BinFlagsForBinLength12|=value.BinFlagsForBinLength12;
            Networks.UnionWith(value.Networks);
        }
    }
}
