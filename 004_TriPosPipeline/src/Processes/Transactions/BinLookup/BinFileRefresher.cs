using System.Collections.Concurrent;
using System.IO;
using TriPos.Pipeline.Pipelines;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Processes.Transactions.BinLookup
{
    /// <summary>
    /// Provides Methods for refreshing the bin table.
    /// </summary>
    public class BinFileRefresher
    {
        /// <summary>
        /// Refresh the bin File.
        /// </summary>
        /// <param name="binFileName">Name of the bin file.</param>
        public void RefreshBinFile(string binFileName)
        {
            // Passing true as the second argument asks BinTable to reload from this file. The
            // table that is returned is discarded, so only the reload itself has an effect here.
            BinTable.Instance(binFileName, true);
        }
    }
}
