/*
 * Pipeline step for updating a stored payment account without card data. The constructor stores
 * the host, and ProcessRequestAsync forwards each request to the host's payment account update
 * method.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Updates a stored payment account at the host without new card data.
    /// </summary>
    public class UpdatePaymentAccountNoCardDataProcess : IProcessRequest<UpdatePaymentAccountNoCardDataRequestDto, UpdatePaymentAccountNoCardDataResponseDto>
    {
        private readonly IHost host;

        public UpdatePaymentAccountNoCardDataProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessRequestAsync(UpdatePaymentAccountNoCardDataRequestDto request)
        {
            // Returned without await, so the caller gets the host's task itself, with its result
            // or fault unchanged.
            return host.ProcessPaymentAccountUpdateAsync(request);
        }
    }
}
