/*
 * Runs a return through the shared processor base. The request is mapped to HostData for the host,
 * and once the host completes, the response is rebuilt from the request and filled from the
 * completion result.
 */
using TriPos.Hosts.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    /// <summary>
    /// Sends a return and fills the return response from the request and the host result.
    /// </summary>
    public class ReturnHostTransactionProcessor : HostTransactionProcessorBase<ReturnRequestDto, ReturnResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public ReturnHostTransactionProcessor(IHost host, ReturnRequestDto request, ITriPOSMapper triPosMapper)
            : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<ReturnRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(Events.HostCompletedEventArgs hostCompletedArgs)
        {
            // Mapping the request first carries its fields into the response; PopulateUsing then
            // adds the host result, and the host logs go in last.
            Response = triPosMapper.Map<ReturnRequestDto, ReturnResponseDto>(Request).PopulateUsing(hostCompletedArgs);
            Response.Processor.Logs = HostLogs;
        }
    }
}
