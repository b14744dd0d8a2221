/*
 * Pipeline step for host status checks. The constructor stores the host, and ProcessRequestAsync
 * passes each request straight to it.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Asks the host for its status.
    /// </summary>
    public class HostStatusProcess : IProcessRequest<HostStatusRequestDto, HostStatusResponseDto>
    {
        private readonly IHost host;

        public HostStatusProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<HostStatusResponseDto> ProcessRequestAsync(HostStatusRequestDto request)
        {
            // Nothing here awaits the call, so an exception thrown synchronously by the host
            // escapes this method directly.
            return host.GetHostStatusAsync(request);
        }
    }
}
