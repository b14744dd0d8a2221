/*
 * Pipeline step for transaction queries. It holds the host from its constructor and forwards each
 * query request to it as received.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Queries the host for earlier transactions.
    /// </summary>
    public class TransactionQueryProcess : IProcessRequest<TransactionQueryRequestDto, TransactionQueryResponseDto>
    {
        private readonly IHost host;

        public TransactionQueryProcess(IHost host)
        {
            // If this throws, construction stops before the host is stored, so no instance exists
            // without the check passing.
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<TransactionQueryResponseDto> ProcessRequestAsync(TransactionQueryRequestDto request)
        {
            return host.ProcessTransactionQueryAsync(request);
        }
    }
}
