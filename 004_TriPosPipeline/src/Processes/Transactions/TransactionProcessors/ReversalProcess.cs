/*
 * Pipeline step for reversals. The host from the constructor receives every request, and this
 * class adds no checks on the request itself.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends a reversal of an earlier transaction to the host.
    /// </summary>
    public class ReversalProcess : IProcessRequest<ReversalRequestDto, ReversalResponseDto>
    {
        private readonly IHost host;

        public ReversalProcess(IHost host)
        {
            // A throw here ends construction before the field is set, so no instance exists
            // without the check passing.
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<ReversalResponseDto> ProcessRequestAsync(ReversalRequestDto request)
        {
            return host.ProcessReversalAsync(request);
        }
    }
}
