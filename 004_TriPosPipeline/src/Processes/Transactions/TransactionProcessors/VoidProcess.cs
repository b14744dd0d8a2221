/*
 * Pipeline process for voids. The host given at construction receives each request from
 * ProcessRequestAsync without changes.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends a void of an earlier transaction to the host.
    /// </summary>
    public class VoidProcess : IProcessRequest<VoidRequestDto, VoidResponseDto>
    {
        private readonly IHost host;

        public VoidProcess(IHost host)
        {
            // Runs before the assignment, so a throw here leaves no instance behind.
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<VoidResponseDto> ProcessRequestAsync(VoidRequestDto request)
        {
            return host.ProcessVoidAsync(request);
        }
    }
}
