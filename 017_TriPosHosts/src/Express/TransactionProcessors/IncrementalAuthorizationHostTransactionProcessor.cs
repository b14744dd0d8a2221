/*
 * Forwards an incremental authorization to the host, with HostData mapped straight from the
 * request. On completion the response is mapped from the request, filled from the host's
 * completion args and given the collected host logs. No error override is declared, so host errors
 * go through the inherited handling.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class IncrementalAuthorizationHostTransactionProcessor : HostTransactionProcessorBase<IncrementalAuthorizationRequestDto, IncrementalAuthorizationResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;
        private readonly IHost host;

        public IncrementalAuthorizationHostTransactionProcessor(IHost host, IncrementalAuthorizationRequestDto request, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.triPosMapper = triPosMapper;
            this.host = host;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<IncrementalAuthorizationRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<IncrementalAuthorizationRequestDto, IncrementalAuthorizationResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);

            Response.Processor.Logs = HostLogs;
        }
    }
}
