/*
 * Pipeline process for authorizations on a stored token. It stores the host at construction and
 * hands each request to it from ProcessRequestAsync.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends an authorization on a stored token to the host.
    /// </summary>
    public class TokenAuthorizationProcess : IProcessRequest<TokenAuthorizationRequestDto, TokenAuthorizationResponseDto>
    {
        private readonly IHost host;

        public TokenAuthorizationProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<TokenAuthorizationResponseDto> ProcessRequestAsync(TokenAuthorizationRequestDto request)
        {
            // Nothing here awaits or catches the call, so a synchronous exception from the host
            // leaves this method directly.
            return host.ProcessTokenAuthorizationAsync(request);
        }
    }
}
