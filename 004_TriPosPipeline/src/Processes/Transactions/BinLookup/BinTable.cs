/*
 * Keeps one BinTable per BIN file name in a static concurrent dictionary, building it on the first
 * request or when recreate is set, and passes encrypted or clear account-number lookups to an
 * IBinManager. When no manager is supplied, the constructor creates a GallariaBinManager and loads
 * the named file into it. Instance also stores the parsed request id in one static field shared by
 * every table, and lookups log with that id and pass it to the manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TriPos.Shared.Logging;
using TriPos.Shared.Exceptions;

namespace TriPos.Pipeline.Processes.Transactions.BinLookup
{
    internal class BinTable
    {
        private static readonly object syncRoot = new object();
        private static ConcurrentDictionary<string, BinTable> binTables = new ConcurrentDictionary<string, BinTable>();
        /// <summary>
        /// Every Instance call overwrites this, whatever the file name, so a lookup uses the id
        /// from the latest Instance call.
        /// </summary>
        private static Guid requestGuid;

        private BinTable(IBinManager binManager, string binTableFileName, Guid requestGuid)
        {
            if (binManager == null)
            {
                // A supplied manager is used as it is and is not given the file name, so it must
                // already hold its data.
                BinManager = new GallariaBinManager();
                BinManager.LoadBinFile(binTableFileName, requestGuid);
            }
            else
            {
                BinManager = binManager;
            }
        }

        internal IBinManager BinManager { get; private set; }

        public static BinTable Instance(string binTableFileName, bool recreate = false, string requestId = null, IBinManager binManager = null)
        {
            // A null or empty id becomes Guid.Empty; a malformed id makes Guid.Parse throw before
            // any table is touched.
            requestGuid = string.IsNullOrEmpty(requestId) ? Guid.Empty : Guid.Parse(requestId);

            // This unlocked check skips the lock once a table exists; recreate always takes the
            // locked path.
            if (!binTables.ContainsKey(binTableFileName) || binTables[binTableFileName] == null || recreate)
            {
                lock (syncRoot)
                {
                    if (recreate && binTables.ContainsKey(binTableFileName))
                    {
                        BinTable binTable = null;

                        if (!binTables.TryRemove(binTableFileName, out binTable))
                        {
                            throw new TriPosException("Could not remove existing BIN table from internal dictionary.");
                        }
                    }

                    // Checking again under the lock means two callers that both passed the first
                    // check build only one table.
                    if (!binTables.ContainsKey(binTableFileName) || binTables[binTableFileName] == null)
                    {
                        Log.Debug("Loading BIN file: " + binTableFileName, requestGuid);

                        BinTable bt = new BinTable(binManager, binTableFileName, requestGuid);
                        binTables.TryAdd(binTableFileName, bt);
                    }
                }
            }

            if (!binTables.ContainsKey(binTableFileName))
            {
                return null;
            }

            return binTables[binTableFileName];
        }

        public BinEntry LookupEncryptedAccountNumber(string accountNumber)
        {
            return DoLookup(accountNumber, BinManager.FindBinUsingEncryptedAccountNumber);
        }

        public BinEntry LookupClearAccountNumber(string accountNumber)
        {
            return DoLookup(accountNumber, BinManager.FindBinUsingClearAccountNumber);
        }

        private BinEntry DoLookup(string accountNumber, Func<string, Guid, BinEntry> binManagerFindBinMethod)
        {
            Log.Debug(string.Format(
                "Looking up account in BIN table"
            ), requestGuid);

            // A null result means no BIN matched and is returned to the caller as is.
            BinEntry entry = binManagerFindBinMethod.Invoke(accountNumber, requestGuid);

            if (entry != null)
            {
                Log.Debug("Found account in BIN table. BIN attributes: " + entry.BinFlags.ToString() + ". BIN network: " + string.Join(",", entry.Networks), requestGuid);
            }
            else
            {
                Log.Debug("Did not find account in BIN table.", requestGuid);
            }

            return entry;
        }
    }
}
