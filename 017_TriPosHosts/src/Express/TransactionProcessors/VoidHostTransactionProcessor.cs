/*
 * Maps a void request to host data and builds the void response from the request mapping, overlaid
 * with the host's completion.
 */
using TriPos.Hosts.Common;
using TriPos.Shared.Models;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Mapper;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class VoidHostTransactionProcessor : HostTransactionProcessorBase<VoidRequestDto, VoidResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public VoidHostTransactionProcessor(IHost host, VoidRequestDto request, ITriPOSMapper triPosMapper)
            : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<VoidRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(Events.HostCompletedEventArgs hostCompletedArgs)
        {
            // Any completion code is accepted here without an approval check; host errors use the
            // base class's default error handling.
            Response = triPosMapper.Map<VoidRequestDto, VoidResponseDto>(Request).PopulateUsing(hostCompletedArgs);
            Response.Processor.Logs = HostLogs;
        }
    }
}
