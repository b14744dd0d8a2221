/*
 * Pipeline step for sales on a stored payment account. It consists of a host stored at
 * construction and one forwarding call per request.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends a sale on a stored payment account to the host.
    /// </summary>
    public class PaymentAccountSaleProcess : IProcessRequest<PaymentAccountSaleRequestDto, PaymentAccountSaleResponseDto>
    {
        private readonly IHost host;

        public PaymentAccountSaleProcess(IHost host)
        {
            // Checked before being stored. If the check throws, no process instance comes into
            // existence.
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<PaymentAccountSaleResponseDto> ProcessRequestAsync(PaymentAccountSaleRequestDto request)
        {
            return host.ProcessPaymentAccountSaleAsync(request);
        }
    }
}
