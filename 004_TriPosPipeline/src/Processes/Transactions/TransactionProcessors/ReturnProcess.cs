/*
 * Pipeline process for returns. ProcessRequestAsync forwards each request to the host given to the
 * constructor.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.TransactionProcessors
{
    /// <summary>
    /// Sends a return against an earlier transaction to the host.
    /// </summary>
    public class ReturnProcess : IProcessRequest<ReturnRequestDto, ReturnResponseDto>
    {
        private readonly IHost host;

        public ReturnProcess(IHost host)
        {
            host.ThrowIfArgIsNull(nameof(host));
            this.host = host;
        }

        public Task<ReturnResponseDto> ProcessRequestAsync(ReturnRequestDto request)
        {
            // No await here, so the caller gets the host's own task and sees its result or fault
            // unchanged.
            return host.ProcessReturnAsync(request);
        }
    }
}
