/*
 * Pipeline process for refunds on a stored payment account. It keeps the host from its constructor
 * and forwards every request to it unchanged.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends a refund on a stored payment account to the host.
    /// </summary>
    public class PaymentAccountRefundProcess : IProcessRequest<PaymentAccountRefundRequestDto, PaymentAccountRefundResponseDto>
    {
        /// <summary>
        /// Readonly, so after construction every call on this instance uses the same host.
        /// </summary>
        private readonly IHost host;

        public PaymentAccountRefundProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<PaymentAccountRefundResponseDto> ProcessRequestAsync(PaymentAccountRefundRequestDto request)
        {
            return host.ProcessPaymentAccountRefundAsync(request);
        }
    }
}
