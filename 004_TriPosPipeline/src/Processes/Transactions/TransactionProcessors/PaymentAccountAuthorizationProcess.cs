/*
 * Pipeline step for authorizations on a stored payment account. The host comes in through the
 * constructor and receives each request from ProcessRequestAsync without changes.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends an authorization on a stored payment account to the host.
    /// </summary>
    public class PaymentAccountAuthorizationProcess : IProcessRequest<PaymentAccountAuthorizationRequestDto, PaymentAccountAuthorizationResponseDto>
    {
        private readonly IHost host;

        public PaymentAccountAuthorizationProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<PaymentAccountAuthorizationResponseDto> ProcessRequestAsync(PaymentAccountAuthorizationRequestDto request)
        {
            // Returning the host's task without await gives the caller the same result or fault,
            // with no state machine in this method.
            return host.ProcessPaymentAccountAuthorizationAsync(request);
        }
    }
}
