/*
 * Single-step pipeline process. The constructor stores the host, and each ProcessRequestAsync call
 * forwards the forced offline request to it and returns the host's task.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends an offline approval to the host as a forced transaction.
    /// </summary>
    public class CardForceOfflineProcess : IProcessRequest<CardForceOfflineRequestDto, CardForceOfflineResponseDto>
    {
        private readonly IHost host;

        public CardForceOfflineProcess(IHost host)
        {
            // Runs before the assignment, so if it throws, no instance is built without a host.
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<CardForceOfflineResponseDto> ProcessRequestAsync(CardForceOfflineRequestDto request)
        {
            return host.ProcessOfflineApprovalAsForceAsync(request);
        }
    }
}
