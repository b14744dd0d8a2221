/*
 * Pipeline step for refunds on a stored token. Its only state is the host given to the
 * constructor, which handles every request.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends a refund on a stored token to the host.
    /// </summary>
    public class TokenRefundProcess : IProcessRequest<TokenRefundRequestDto, TokenRefundResponseDto>
    {
        /// <summary>
        /// Readonly, so it cannot be replaced after the constructor runs and every call goes to the
        /// same host.
        /// </summary>
        private readonly IHost host;

        public TokenRefundProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<TokenRefundResponseDto> ProcessRequestAsync(TokenRefundRequestDto request)
        {
            return host.ProcessTokenRefundAsync(request);
        }
    }
}
