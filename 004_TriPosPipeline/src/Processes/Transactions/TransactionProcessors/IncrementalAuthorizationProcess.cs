/*
 * Pipeline process for incremental authorizations. It owns no state beyond the host, and each
 * ProcessRequestAsync call hands its request to that host and returns the host's task as is.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends an incremental authorization on an earlier authorization to the host.
    /// </summary>
    public class IncrementalAuthorizationProcess : IProcessRequest<IncrementalAuthorizationRequestDto, IncrementalAuthorizationResponseDto>
    {
        private readonly IHost host;

        public IncrementalAuthorizationProcess(IHost host)
        {
            // If this check throws, construction stops before the field is assigned.
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<IncrementalAuthorizationResponseDto> ProcessRequestAsync(IncrementalAuthorizationRequestDto request)
        {
            return host.ProcessIncrementalAuthorizationAsync(request);
        }
    }
}
