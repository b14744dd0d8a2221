/*
 * Loads a BIN table into memory and answers lookups by account number. GetStreamBasedOnName
 * prefers a file on disk only when a gzip-compressed SHA-512 hash in a matching .tri file agrees
 * with it, and otherwise falls back to an embedded resource. GetGallariaFileLines reads and
 * pre-filters the lines. LoadBinFile sorts them (except on Mono) and feeds each through
 * ParseLineToEntry, which handles caret-delimited and fixed-width formats, into the shared bins
 * dictionary, merging entries with equal keys. Lookups walk from the longest allowed BIN prefix
 * down to two characters, and the FSA checks reuse those same lookups. The dictionary starts
 * empty, so every reader sees nothing until entries are added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using TriPos.Shared;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Processes.Transactions.BinLookup
{
    /// <summary>
    /// Processes and loads BIN ranges and BIN entries from a file.
    /// </summary>
    /// <remarks>
    /// BIN entries are indexed using the account number, not BIN, so the BIN length/PAN length can be known when finding the BIN.
    /// </remarks>
    internal class GallariaBinManager : IBinManager
    {
        /// <summary>
        /// Longest BIN prefix tried for a clear account number. It is also the width to which every
        /// search BIN is padded with '0', and the width of the BIN field read from a fixed-width
        /// line.
        /// </summary>
        private const int MaxBinLengthForClearAccountNumber = 12;
        /// <summary>
        /// At most six leading characters are tried for an encrypted account number. It is also the
        /// number of BIN characters kept in the mock FSA account number.
        /// </summary>
        private const int MaxBinLengthForEncryptedAccountNumber = 6;
        /// <summary>
        /// Shortest prefix any search descends to, so a one-character prefix is never tried.
        /// </summary>
        private const int MinBinLength = 2;
        /// <summary>
        /// Entries are keyed by BinEntry.Key. Lookups build keys as a two-digit PAN length, a
        /// two-digit BIN length and the BIN padded to twelve characters. LoadBinFile replaces the
        /// whole dictionary.
        /// </summary>
        private Dictionary<string, BinEntry> bins = new Dictionary<string, BinEntry>();

        /// <summary>
        /// Parses one raw line and stores the result. When the entry reports IsNonFinancial, the
        /// line is parsed a second time so that a separate object, not the one already stored or
        /// merged, is passed to Uncompress. That second entry is stored only when Uncompress
        /// returns true.
        /// </summary>
        public void AddBinEntry(string line)
        {
            var entry = ParseLineToEntry(line);
            AddBinEntry(entry);

            if (entry != null && entry.IsNonFinancial)
            {
                var nonFinancialBinEntry = ParseLineToEntry(line);
                if (nonFinancialBinEntry.Uncompress())
                    AddBinEntry(nonFinancialBinEntry);
            }
        }

        private void AddBinEntry(BinEntry entry)
        {
            // Do not add a null entry.
            if (entry == null)
                return;

            // If the BIN entry already exists, merge the two entries together.
            if (bins.ContainsKey(entry.Key))
            {
                // The stored object stays in place and the newcomer is folded into it, so the
                // order in which lines arrive decides which entry is the merge target.
                bins[entry.Key].Merge(entry);
                return;
            }

            // Add the BIN entry.
            bins.Add(entry.Key, entry);
        }

        /// <summary>
        /// Returns null for HEADER or TRAILR lines in either format. A malformed line is logged as
        /// fatal and its exception rethrown. A fixed-width line longer than 39 trimmed characters
        /// throws without being logged.
        /// </summary>
        public static BinEntry ParseLineToEntry(string lineData)
        {
            // Do not parse a null or blank line.
            if (string.IsNullOrWhiteSpace(lineData))
                return null;

            // Test to see if the line is comma-delimited or is in a special format.
            if (!lineData.Contains("^"))
                return ParseMasterMerchantLine(lineData);

            return ParseCaretDelimitedLine(lineData);
        }

        /// <summary>
        /// Tries prefixes of up to twelve characters, or the account length if that is shorter.
        /// Example: for 1234567890123456 the first keys tried are 1612123456789012, then
        /// 0012123456789012.
        /// </summary>
        public BinEntry FindBinUsingClearAccountNumber(string accountNumber, Guid requestGuid)
        {
            return FindBin(accountNumber, MaxBinLengthForClearAccountNumber, requestGuid);
        }

        /// <summary>
        /// Tries prefixes of at most six characters. Example: for 1234567890123456 the first keys
        /// tried are 1606123456000000, then 0006123456000000.
        /// </summary>
        public BinEntry FindBinUsingEncryptedAccountNumber(string accountNumber, Guid requestGuid)
        {
            return FindBin(accountNumber, MaxBinLengthForEncryptedAccountNumber, requestGuid);
        }

        /// <summary>
        /// Returns the entry for the longest matching prefix. At each BIN length, an entry keyed
        /// with this exact PAN length is tried before one keyed with PAN length 0, yet a longer
        /// PAN-length-0 match still wins over a shorter exact one. Returns null for a null or blank
        /// account number, or when nothing matches down to two characters.
        /// </summary>
        private BinEntry FindBin(
            string accountNumber,
            int maxBinLength,
            Guid requestGuid)
        {
            Log.Debug("Searching the BIN table for the given account BIN", requestGuid);

            if (string.IsNullOrWhiteSpace(accountNumber))
                return null;

            var panLength = accountNumber.Length;
            // An account of four characters therefore starts at BIN length 4 rather than 12 or 6.
            var maxBinLengthToSearch = GetMaxBinLengthToSearch(maxBinLength, panLength);

            for (var binLength = maxBinLengthToSearch; binLength >= MinBinLength; binLength--)
            {
                var binEntry = FindBin(accountNumber, panLength, binLength);
                if (binEntry != null)
                    return binEntry;

                // PAN length 0 is the fallback key for entries that carry no specific PAN length.
                binEntry = FindBin(accountNumber, 0, binLength);
                if (binEntry != null)
                    return binEntry;
            }

            return null;
        }

        /// <summary>
        /// Makes a single dictionary probe for one PAN length and BIN length, returning null when
        /// the key is absent.
        /// </summary>
        private BinEntry FindBin(
            string accountNumber,
            int panLength,
            int binLength)
        {
            var binKey = BuildKeyToFind(accountNumber, panLength, binLength);
            if (!bins.ContainsKey(binKey))
                return null;
            return bins[binKey];
        }

        private string BuildKeyToFind(
            string accountNumber,
            int panLength,
            int binLength)
        {
            var searchBin = BuildSearchBin(accountNumber, binLength);
            // Example: PAN length 16, BIN length 8 and account 1234567890123456 give
            // 1608123456780000.
            return $"{panLength:D2}{binLength:D2}{searchBin}";
        }

        private string BuildSearchBin(
            string searchBin,
            int binLength)
        {
            // Input longer than the BIN length is cut to it. Shorter input is kept whole, and both
            // are then padded with '0' to twelve characters.
            if (searchBin.Length > binLength)
                searchBin = searchBin.Substring(0, binLength);

            return searchBin.PadRight(MaxBinLengthForClearAccountNumber, '0');
        }

        private int GetMaxBinLengthToSearch(
            int maxBinLength,
            int panLength)
        {
            return Math.Min(maxBinLength, panLength);
        }

        /// <summary>
        /// Rebuilds the table from scratch and returns the entry count after merging, which can be
        /// lower than the number of lines read. A read failure leaves the table empty. A parse
        /// failure propagates and leaves the partly filled new dictionary in place.
        /// </summary>
        public int LoadBinFile(
            string fileName,
            Guid requestGuid)
        {
            // Reset bin list.
            bins = new Dictionary<string, BinEntry>();

            // Get the file lines.
            var lines = GetGallariaFileLines(fileName, requestGuid);

            // On Windows, we'll see a performance improvement by sorting the file first.
            if (!EnvironmentUtility.IsMono())
            {
                Log.Debug("Sorting BIN file", requestGuid);
                // Sorting also fixes the order in which lines with the same key reach Merge, so on
                // Mono, where it is skipped, that order follows the file.
                lines.Sort();
                Log.Debug("Finished BIN file", requestGuid);
            }

            // Parse each line.
            Log.Debug("Pushing entries into BIN table", requestGuid);
            foreach (string line in lines)
                AddBinEntry(line);
            Log.Debug("Finished pushing entries into BIN table", requestGuid);

            Log.Debug($"BIN table has {bins.Count} entries.", requestGuid);

            return bins.Count;
        }

        /// <summary>
        /// Writes one ToShortString line per stored entry, in dictionary enumeration order,
        /// overwriting the file. It then hands the path to Compression.CompressFile.
        /// </summary>
        public void WriteTriPosBinFile(string filename, Guid requestGuid)
        {
            var builder = new StringBuilder();

            foreach (var binEntry in bins)
            {
                builder.AppendLine(binEntry.Value.ToShortString());
            }

            File.WriteAllText(filename, builder.ToString());
            Compression.CompressFile(filename);
        }

        /// <summary>
        /// Only a name ending in UsBinFile.gz, in any letter case, maps to a resource. Any other
        /// name gives an empty string, which GetEmbeddedResourceStream turns into an error.
        /// </summary>
        private static string MapEmbeddedResource(string binFileName)
        {
            var binFileNameOnly = string.Empty;

            if (binFileName.EndsWith("UsBinFile.gz", StringComparison.InvariantCultureIgnoreCase))
                binFileNameOnly = "TriPos.Pipeline.Resources.UsBinFile.gz";

            return binFileNameOnly;
        }

        /// <summary>
        /// Field order: 0 BIN length, 1 PAN length, 2 BIN, 3 comma-separated networks, 4
        /// one-character Durbin indicator, and 5 to 11 integer flag values for BIN lengths 0-6 and
        /// then 7 through 12. Fewer than twelve fields, a non-numeric number, or a field 4 that is
        /// not exactly one character throws; the error is logged as fatal and rethrown.
        /// </summary>
        private static BinEntry ParseCaretDelimitedLine(string lineData)
        {
            // Check for header or trailer line and ignore.
            if (lineData.StartsWith("HEADER", StringComparison.InvariantCultureIgnoreCase) || lineData.StartsWith("TRAILR", StringComparison.InvariantCultureIgnoreCase))
                return null;

            // Split the master merchant line into "fields".
            var fields = lineData.Split('^');

            BinEntry binEntry;

            try
            {
                // Get the starts with and length.
                var binLength = Convert.ToInt32(fields[0]);
                var panLength = Convert.ToInt32(fields[1]);

                // Get the bin.
                var bin = fields[2];

                // Create the BIN entry.
                binEntry = new BinEntry(binLength, panLength, bin);

                // Parse acceptance brands.
                var networkTokens = fields[3].Split(',');
                foreach (var network in networkTokens)
                    binEntry.Networks.Add(network);

                binEntry.DurbinBinIndicator = Convert.ToChar(fields[4]);

                // Each value is cast straight to BinFlag, so any integer is accepted, including
                // combinations.
                binEntry.BinFlagsForBinLength0to6 = (BinFlag)int.Parse(fields[5]);
                binEntry.BinFlagsForBinLength7 = (BinFlag)int.Parse(fields[6]);
                binEntry.BinFlagsForBinLength8 = (BinFlag)int.Parse(fields[7]);
                binEntry.BinFlagsForBinLength9 = (BinFlag)int.Parse(fields[8]);
                binEntry.BinFlagsForBinLength10 = (BinFlag)int.Parse(fields[9]);
                binEntry.BinFlagsForBinLength11 = (BinFlag)int.Parse(fields[10]);
                binEntry.BinFlagsForBinLength12 = (BinFlag)int.Parse(fields[11]);
            }
            catch (Exception e)
            {
                Log.Fatal($"Error occurred while trying to parse BIN caret line: {lineData}", e);
                throw;
            }

            return binEntry;
        }

        /// <summary>
        /// Returns the lines worth parsing: caret lines unchanged, and fixed-width lines of at
        /// least 38 trimmed characters reordered by ReformatGallariaLineData. Blank, HEADER, TRAILR
        /// and shorter fixed-width lines are dropped without a log, so lineCount always equals the
        /// number of lines returned.
        /// </summary>
        private static List<string> ParseFileLine(
            StreamReader sr,
            out int lineCount)
        {
            lineCount = 0;

            // Read in file
            string line;
            var lines = new List<string>();
            while ((line = sr.ReadLine()) != null)
            {
                // Blank line, skip.
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                // Skip header/trailer lines.
                if (line.StartsWith("HEADER", StringComparison.InvariantCultureIgnoreCase) || line.StartsWith("TRAILR", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                // File is in caret format.
                if (line.Contains("^"))
                {
                    lines.Add(line);
                    lineCount++;
                    continue;
                }

                // Check to see if we need to reformat data.
                // FYI: we saw some blank lines that were >38 characters.
                if (line.Trim().Length >= 38)
                {
                    var reformattedLine = ReformatGallariaLineData(line);
                    lines.Add(reformattedLine);
                    lineCount++;
                }
            }

            return lines;
        }

        /// <summary>
        /// A raw line of 38 or 39 trimmed characters is reordered first. A line already reformatted
        /// by ParseFileLine is six characters shorter, so the length test keeps it from being
        /// reordered twice. After reordering the layout is: 0-1 PAN length, 2-3 BIN length, 4-15
        /// BIN, 16-19 network, 20-31 twelve Y/N flags, and 32 an optional Durbin indicator.
        /// </summary>
        private static BinEntry ParseMasterMerchantLine(string lineData)
        {
            // Check for header or trailer line and ignore.
            if (lineData.StartsWith("HEADER", StringComparison.InvariantCultureIgnoreCase) || lineData.StartsWith("TRAILR", StringComparison.InvariantCultureIgnoreCase))
                return null;

            // This check sits outside the try block, so an overlong line throws without the fatal
            // log.
            if (lineData.Trim().Length > 39)
                throw new ArgumentOutOfRangeException("lineData", "Line data is longer than 39 character. Gallaria Master Merchant BIN file 3.0 specs declare that line data will be 39 characters long.");

            BinEntry binEntry;

            try
            {
                // Reorder master merchant.
                if (lineData.Trim().Length >= 38)
                    lineData = lineData.Substring(8, 2) + lineData.Substring(6, 2) + lineData.Substring(10).Trim();

                // A reordered line needs at least 32 characters for the BIN, network and flag
                // reads. Shorter input throws and is logged by the catch.
                var panLength = GetPanLength(lineData);
                var binLength = GetBinLength(lineData);
                var bin = GetBin(lineData);
                var network = GetNetwork(lineData);
                var binFlags = GetBinFlags(lineData);
                var durbinBinIndicator = GetDurbinBinIndicator(lineData);

                binEntry = new BinEntry(panLength, binLength, bin, network, binFlags, durbinBinIndicator);
            }
            catch (Exception e)
            {
                Log.Fatal($"Error occurred while trying to parse BIN line: {lineData}", e);

                throw;
            }

            return binEntry;
        }

        private static int GetPanLength(string lineData)
        {
            return Convert.ToInt32(lineData.Substring(0, 2));
        }

        private static int GetBinLength(string lineData)
        {
            return Convert.ToInt32(lineData.Substring(2, 2));
        }

        private static string GetBin(string lineData)
        {
            return lineData.Substring(4, MaxBinLengthForClearAccountNumber);
        }

        /// <summary>
        /// Each of positions 20-31 sets one flag when it holds 'Y'. Any other character, including
        /// 'y' or a space, leaves that flag clear, and a line with no 'Y' gives BinFlag.None.
        /// </summary>
        private static BinFlag GetBinFlags(string lineData)
        {
            var result = BinFlag.None;

            if (CharToBool(lineData[20]))
                result |= BinFlag.DebitCard;

            if (CharToBool(lineData[21]))
                result |= BinFlag.CheckCard;

            if (CharToBool(lineData[22]))
                result |= BinFlag.CreditCard;

            if (CharToBool(lineData[23]))
                result |= BinFlag.GiftCard;

            if (CharToBool(lineData[24]))
                result |= BinFlag.CommercialCard;

            if (CharToBool(lineData[25]))
                result |= BinFlag.FleetCard;

            if (CharToBool(lineData[26]))
                result |= BinFlag.PrepaidCard;

            if (CharToBool(lineData[27]))
                result |= BinFlag.HsaFsaAccount;

            if (CharToBool(lineData[28]))
                result |= BinFlag.PinlessBillPay;

            if (CharToBool(lineData[29]))
                result |= BinFlag.Ebt;

            if (CharToBool(lineData[30]))
                result |= BinFlag.WicBin;

            if (CharToBool(lineData[31]))
                result |= BinFlag.InternationalBin;

            return result;
        }

        private static bool CharToBool(char value)
        {
            return value == 'Y';
        }

        private static string GetNetwork(string lineData)
        {
            return lineData.Substring(16, 4);
        }

        /// <summary>
        /// A 38-character raw line reformats to 32 characters and so yields a space, while a
        /// 39-character one supplies position 32.
        /// </summary>
        private static char GetDurbinBinIndicator(string lineData)
        {
            if (lineData.Length < 33)
                return ' ';

            return lineData[32];
        }

        private static string ReformatGallariaLineData(string fileLine)
        {
            // Puts raw characters 8-9 first as the PAN length, then 6-7 as the BIN length, drops
            // the first six characters and keeps the rest from 10 on, trimmed. A 38-character raw
            // line becomes 32 characters.
            return fileLine.Substring(8, 2) + fileLine.Substring(6, 2) + fileLine.Substring(10).Trim();
        }

        /// <summary>
        /// Never returns null. A name that maps to no resource raises ArgumentException, which is
        /// logged here, and a null stream then becomes a MissingManifestResourceException.
        /// </summary>
        private Stream GetEmbeddedResourceStream(
            string binFileName,
            Guid requestGuid)
        {
            Stream stream = null;

            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var resourceName = MapEmbeddedResource(binFileName);
                if (string.IsNullOrWhiteSpace(resourceName))
                    throw new ArgumentException("BIN file did not map to an embedded resource.");
                stream = assembly.GetManifestResourceStream(resourceName);
            }
            catch (Exception e)
            {
                Log.Error($"Error getting embedded resource stream [{binFileName}]", e, requestGuid);
            }

            if (stream == null)
                throw new MissingManifestResourceException($"Cannot find an embedded resource that ends with [{binFileName}] or a resource on disk that matches [{binFileName}]");

            return stream;
        }

        /// <summary>
        /// Returns null instead of throwing when the path does not exist, and the caller checks for
        /// that null.
        /// </summary>
        private Stream GetFileStream(string binFilePath)
        {
            Stream stream = null;
            if (File.Exists(binFilePath))
                stream = File.OpenRead(binFilePath);
            return stream;
        }

        /// <summary>
        /// Compares the SHA-512 hash of the data file with the first 64 bytes of the
        /// gzip-decompressed signature file, returning true only when every byte matches. A missing
        /// file is only logged here, and opening it afterwards throws. Fewer than 64 bytes from the
        /// single Read counts as a failure.
        /// </summary>
        private bool ValidateFileSignature(string fileName, string signatureFileName, Guid requestGuid)
        {
            bool result = false;

            var fileToValidate = new FileInfo(fileName);
            if (!fileToValidate.Exists)
            {
                Log.Warn($"[{fileToValidate.FullName}] source file for signature verification does not exist.", requestGuid);
            }

            var signatureFile = new FileInfo(signatureFileName);
            if (!signatureFile.Exists)
            {
                Log.Warn($"[{signatureFile.FullName}] signature file for signature verification does not exist.", requestGuid);
            }

            using (var fs = fileToValidate.OpenRead())
            using (var sig = new GZipStream(signatureFile.OpenRead(), CompressionMode.Decompress))
            {
                var sha = SHA512.Create();
                var shaBytes = sha.ComputeHash(fs);
                var sigBytes = new byte[shaBytes.Length];
                int sigLength = sig.Read(sigBytes, 0, sigBytes.Length);

                if (sigLength < sigBytes.Length)
                {
                    Log.Warn($"[{signatureFile.FullName}] signature verification lengths do not match.", requestGuid);
                }
                else
                {
                    result = true;
                    // Stops at the first differing byte and logs its index.
                    for (int i = 0; i < sigBytes.Length; i++)
                    {
                        if (sigBytes[i] != shaBytes[i])
                        {
                            Log.Warn($"[{signatureFile.FullName}] signature verification mismatch ({i}).", requestGuid);
                            result = false;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves a relative name through FileUtility.GetFileLocationOnDisk. The disk file is
        /// used only when its .tri file exists, the file opens, and its hash validates. In every
        /// other case the embedded resource is looked up by the original name. Throws
        /// FileNotFoundException when neither yields a stream.
        /// </summary>
        private Stream GetStreamBasedOnName(
            string fileName,
            Guid requestGuid)
        {
            Stream stream = null;

            var tmpFileName = fileName;
            if (!Path.IsPathRooted(tmpFileName))
            {
                tmpFileName = FileUtility.GetFileLocationOnDisk(tmpFileName);
            }

            if (File.Exists(tmpFileName))
            {
                Log.Debug($"Opening [{tmpFileName}] from disk.");
                // The signature path is the data path with .tri appended, e.g. UsBinFile.gz.tri.
                string tmpSignatureFileName = tmpFileName + ".tri";
                if (!File.Exists(tmpSignatureFileName))
                {
                    Log.Warn($"[{tmpFileName}] exists on disk, but the signature file could not be found.", requestGuid);
                }
                else
                {
                    stream = GetFileStream(tmpFileName);
                    if (stream == null)
                    {
                        Log.Warn($"[{tmpFileName}] exists on disk, but could not be opened.", requestGuid);
                    }
                    else if (!ValidateFileSignature(tmpFileName, tmpSignatureFileName, requestGuid))
                    {
                        Log.Warn($"[{tmpFileName}] exists on disk, but signature could not be validated.", requestGuid);
                        stream = null;
                    }
                }
            }

            if (stream == null)
            {
                Log.Debug($"Opening [{fileName}] from embedded resource.", requestGuid);
                stream = GetEmbeddedResourceStream(fileName, requestGuid);
                if (stream == null)
                {
                    Log.Warn($"[{fileName}] could not be opened from embedded resource.", requestGuid);
                }
                else
                {
                    Log.Debug($"Opened [{fileName}] from embedded resource. Length: {stream.Length}", requestGuid);
                }
            }

            if (stream == null)
                throw new FileNotFoundException($"Could not open BIN table [{fileName}]");

            return stream;
        }

        /// <summary>
        /// Whether the stream is gunzipped depends only on fileName ending in .gz, so a disk file
        /// and the embedded resource are treated alike. FileNotFoundException and IOException are
        /// logged and rethrown. Other exceptions, such as MissingManifestResourceException, pass
        /// through without being logged here.
        /// </summary>
        private List<string> GetGallariaFileLines(
            string fileName,
            Guid requestGuid)
        {
            Log.Debug($"Reading lines from file [{fileName}]", requestGuid);

            List<string> lines;
            int fileLineCount;

            try
            {
                // Read it in.
                var stream = GetStreamBasedOnName(fileName, requestGuid);
                // Disposing the reader also disposes the GZipStream and the stream beneath it.
                if (fileName.EndsWith(".gz", StringComparison.OrdinalIgnoreCase))
                    using (StreamReader readerGz = new StreamReader(new GZipStream(stream, CompressionMode.Decompress)))
                    {
                        lines = ParseFileLine(readerGz, out fileLineCount);
                    }
                else
                    using (StreamReader readerJustFine = new StreamReader(stream))
                    {
                        lines = ParseFileLine(readerJustFine, out fileLineCount);
                    }
            }
            catch (FileNotFoundException e)
            {
                Log.Error(e.Message, e, requestGuid);
                throw;
            }
            catch (IOException e)
            {
                Log.Error(e.Message, e, requestGuid);
                throw;
            }

            Log.Debug("Read in " + fileLineCount + " BIN records from " + fileName, requestGuid);
            return lines;
        }

        /// <summary>
        /// Checks each entry whose BinFlags include HsaFsaAccount and writes the outcome to the
        /// console. The first failing entry stops the scan and returns false. A table with no such
        /// entries passes.
        /// </summary>
        public bool FsaBinEntriesValidForTripos(Guid requestGuid)
        {
            var fsaBinEntries = GetFsaBinEntries();

            foreach (var fsaBinEntry in fsaBinEntries)
            {
                if (!IsFsaBinEntryValidForTripos(fsaBinEntry, requestGuid))
                {
                    Console.Out.WriteLine("FSA BIN entry found that may not be compatible with triPOS FSA assumptions: " + fsaBinEntry);
                    return false;
                }
            }

            Console.Out.WriteLine("BIN file passed FSA checks");
            return true;
        }

        /// <summary>
        /// An FSA entry passes when every per-length flag set is credit, check or empty, and every
        /// set carries HsaFsaAccount or is empty. Each shorter prefix that resolves in the table
        /// must also pass the same test, recursively.
        /// </summary>
        private bool IsFsaBinEntryValidForTripos(BinEntry binEntry, Guid requestGuid)
        {
            return AllBinLengthsHaveCreditFlagsOrNoFlags(binEntry) &&
                   AllBinLengthsHaveFsaFlagsOrNoFlags(binEntry) &&
                   AllSubBinLengthsHaveFsaOrAreNotFound(binEntry, requestGuid);
        }

        private bool AllBinLengthsHaveCreditFlagsOrNoFlags(BinEntry binEntry)
        {
            // BinFlag.None is specified for backwards-compatibility purposes
            //   When BIN validation was implemented, the BIN table did not have BIN flags
            return HasCreditFlagOrNoFlags(binEntry.BinFlagsForBinLength0to6) &&
                   HasCreditFlagOrNoFlags(binEntry.BinFlagsForBinLength7) &&
                   HasCreditFlagOrNoFlags(binEntry.BinFlagsForBinLength8) &&
                   HasCreditFlagOrNoFlags(binEntry.BinFlagsForBinLength9) &&
                   HasCreditFlagOrNoFlags(binEntry.BinFlagsForBinLength10) &&
                   HasCreditFlagOrNoFlags(binEntry.BinFlagsForBinLength11) &&
                   HasCreditFlagOrNoFlags(binEntry.BinFlagsForBinLength12);
        }

        private bool AllBinLengthsHaveFsaFlagsOrNoFlags(BinEntry binEntry)
        {
            // BinFlag.None is specified for backwards-compatibility purposes
            //   When BIN validation was implemented, the BIN table did not have BIN flags
            return HasFsaFlagOrNoFlags(binEntry.BinFlagsForBinLength0to6) &&
                   HasFsaFlagOrNoFlags(binEntry.BinFlagsForBinLength7) &&
                   HasFsaFlagOrNoFlags(binEntry.BinFlagsForBinLength8) &&
                   HasFsaFlagOrNoFlags(binEntry.BinFlagsForBinLength9) &&
                   HasFsaFlagOrNoFlags(binEntry.BinFlagsForBinLength10) &&
                   HasFsaFlagOrNoFlags(binEntry.BinFlagsForBinLength11) &&
                   HasFsaFlagOrNoFlags(binEntry.BinFlagsForBinLength12);
        }

        /// <summary>
        /// For each length below the entry's BinLength, runs the normal longest-prefix lookup
        /// capped at that length on a mock account. The same shorter entry can therefore be found
        /// and checked more than once, and lookups that find nothing are skipped.
        /// </summary>
        private bool AllSubBinLengthsHaveFsaOrAreNotFound(BinEntry binEntry, Guid requestGuid)
        {
            for (var binLength = binEntry.BinLength - 1; binLength >= MinBinLength; binLength--)
            {
                var subBinEntry = FindBin(BuildMockFsaAccountNumber(binEntry), binLength, requestGuid);
                if (subBinEntry == null)
                    continue;

                if (!IsFsaBinEntryValidForTripos(subBinEntry, requestGuid))
                    return false;
            }

            return true;
        }

        private bool HasCreditFlagOrNoFlags(BinFlag flag)
        {
            // A set that also has other bits, such as debit, still passes, since only the presence
            // of credit or check is tested.
            return flag.HasFlag(BinFlag.CreditCard) || flag.HasFlag(BinFlag.CheckCard) || flag == BinFlag.None;
        }

        private bool HasFsaFlagOrNoFlags(BinFlag flag)
        {
            return flag.HasFlag(BinFlag.HsaFsaAccount) || flag == BinFlag.None;
        }

        /// <summary>
        /// Keeps the first six BIN characters and pads with spaces, not zeros, to the entry's PAN
        /// length. Example: BIN 123456789012 with PAN length 16 gives 123456 followed by ten
        /// spaces.
        /// </summary>
        private string BuildMockFsaAccountNumber(BinEntry binEntry)
        {
            return binEntry.Bin.Substring(0, GallariaBinManager.MaxBinLengthForEncryptedAccountNumber)
                .PadRight(GetBinEntryPanLength(binEntry));
        }

        private int GetBinEntryPanLength(BinEntry binEntry)
        {
            // A PAN length of 0 marks an entry with no specific PAN length, so 16 is substituted
            // to give the mock account a usable length.
            return binEntry.PanLength > 0 ? binEntry.PanLength : 16;
        }

        private IEnumerable<BinEntry> GetFsaBinEntries()
        {
            // ToList takes a snapshot, so the later checks iterate over a fixed list.
            return bins
                .Select(bin => bin.Value)
                .Where(binEntry => binEntry.BinFlags.HasFlag(BinFlag.HsaFsaAccount))
                .ToList();
        }
    }
}
