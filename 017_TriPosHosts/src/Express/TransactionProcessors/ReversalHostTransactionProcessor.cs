/*
 * Maps a reversal request into host data and, once the base class has the host's completion,
 * builds the reversal response. Host errors fall to the base class's default handling.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Models;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class ReversalHostTransactionProcessor :
        HostTransactionProcessorBase<ReversalRequestDto, ReversalResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public ReversalHostTransactionProcessor(IHost host, ReversalRequestDto request, ITriPOSMapper triPosMapper)
            : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<ReversalRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(Events.HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<ReversalRequestDto, ReversalResponseDto>(Request).PopulateUsing(hostCompletedArgs);
            // Approved reversals report the requested amount and others report zero: a 25.00
            // request gives TotalAmount 25.00 if approved and 0.00 if not.
            Response.TotalAmount = Response.IsApproved ? Request.TransactionAmount : 0.00m;
            Response.Processor.Logs = HostLogs;
        }
    }
}
