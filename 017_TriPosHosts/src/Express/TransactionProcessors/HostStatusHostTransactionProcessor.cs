/*
 * Queries host status, sending HostData mapped from the request alone. Unlike its neighbours, the
 * completed path maps the response from the event args first and then fills it from the request. A
 * host error is neither thrown nor nulled: both the completed and the error paths build a status
 * response carrying the host logs.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class HostStatusHostTransactionProcessor : HostTransactionProcessorBase<HostStatusRequestDto, HostStatusResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public HostStatusHostTransactionProcessor(IHost host, HostStatusRequestDto request, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<HostStatusRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<HostCompletedEventArgs, HostStatusResponseDto>(hostCompletedArgs)
                .PopulateUsing(Request);
            Response.Processor.Logs = HostLogs;
        }

        internal override void UpdateResponseAfterError(HostErrorEventArgs hostErrorEventArgs)
        {
            Response = triPosMapper.Map<HostErrorEventArgs, HostStatusResponseDto>(hostErrorEventArgs);
            Response.Processor.Logs = HostLogs;
        }
    }
}
