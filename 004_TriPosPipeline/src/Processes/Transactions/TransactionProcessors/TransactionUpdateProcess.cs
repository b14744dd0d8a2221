/*
 * Pipeline process for transaction updates. It holds a host stored at construction and makes one
 * call per request, returning the host's task.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends an update of an earlier transaction to the host.
    /// </summary>
    public class TransactionUpdateProcess : IProcessRequest<TransactionUpdateRequestDto, TransactionUpdateResponseDto>
    {
        private readonly IHost host;

        public TransactionUpdateProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<TransactionUpdateResponseDto> ProcessRequestAsync(TransactionUpdateRequestDto request)
        {
            // There is no await or catch here, so whatever the host call throws or faults with
            // reaches the caller directly.
            return host.ProcessTransactionUpdateAsync(request);
        }
    }
}
