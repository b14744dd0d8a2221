/*
 * Custom flow hook that takes a host response and asynchronously yields an
 * OfflineProcessingResult.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows {
    public interface ICustomTransactionFlow {
        Task<OfflineProcessingResult> PostHostProcessingAsync(IHostResponse hostResponse);
    }
}
