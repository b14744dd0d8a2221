/*
 * Pipeline process for sales on a stored token. The constructor takes the host, and
 * ProcessRequestAsync passes each request to it unchanged.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends a sale on a stored token to the host.
    /// </summary>
    public class TokenSaleProcess : IProcessRequest<TokenSaleRequestDto, TokenSaleResponseDto>
    {
        private readonly IHost host;

        public TokenSaleProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<TokenSaleResponseDto> ProcessRequestAsync(TokenSaleRequestDto request)
        {
            // The host's task is returned without await, so completion and faults surface to the
            // caller as the host reports them.
            return host.ProcessTokenSaleAsync(request);
        }
    }
}
