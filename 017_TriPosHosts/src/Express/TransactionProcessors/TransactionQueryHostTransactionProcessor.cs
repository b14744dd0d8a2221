/*
 * Runs a transaction query through the shared processor base. The request becomes HostData for
 * sending, and on completion a response mapped from the same request is filled from the host
 * result.
 */
using TriPos.Hosts.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    /// <summary>
    /// Sends a transaction query and fills the query response from the request and the host result.
    /// </summary>
    public class TransactionQueryHostTransactionProcessor : HostTransactionProcessorBase<TransactionQueryRequestDto, TransactionQueryResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public TransactionQueryHostTransactionProcessor(IHost host, TransactionQueryRequestDto request, ITriPOSMapper triPosMapper)
            : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<TransactionQueryRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(Events.HostCompletedEventArgs hostCompletedArgs)
        {
            // Starting from the mapped request keeps the query's own fields in the response;
            // PopulateUsing layers the host result on top, then the processor's host logs are
            // attached.
            Response = triPosMapper.Map<TransactionQueryRequestDto, TransactionQueryResponseDto>(Request).PopulateUsing(hostCompletedArgs);
            Response.Processor.Logs = HostLogs;
        }
    }
}
