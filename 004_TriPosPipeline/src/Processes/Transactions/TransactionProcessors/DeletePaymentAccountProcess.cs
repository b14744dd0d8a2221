/*
 * Pipeline process for deleting a payment account. The host passed in at construction receives
 * every request this instance handles, untouched.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Deletes a stored payment account at the host.
    /// </summary>
    public class DeletePaymentAccountProcess : IProcessRequest<DeletePaymentAccountRequestDto, DeletePaymentAccountResponseDto>
    {
        /// <summary>
        /// Readonly and set only in the constructor, so one instance never switches to another host
        /// between calls.
        /// </summary>
        private readonly IHost host;

        public DeletePaymentAccountProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<DeletePaymentAccountResponseDto> ProcessRequestAsync(DeletePaymentAccountRequestDto request)
        {
            return host.ProcessPaymentAccountDeleteAsync(request);
        }
    }
}
