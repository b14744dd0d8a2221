/*
 * Pipeline step for token creation by transaction id. It holds only the host given to its
 * constructor and adds nothing around the host call.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Creates a token at the host from an earlier transaction id.
    /// </summary>
    public class CreateTokenWithTransIdProcess : IProcessRequest<CreateTokenWithTransIdRequestDto, CreateTokenResponseDto>
    {
        private readonly IHost host;

        public CreateTokenWithTransIdProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<CreateTokenResponseDto> ProcessRequestAsync(CreateTokenWithTransIdRequestDto request)
        {
            // The host's task is returned without await, so its result or fault reaches the caller
            // unchanged.
            return host.ProcessCreatePaymetricTokenAsync(request);
        }
    }
}
