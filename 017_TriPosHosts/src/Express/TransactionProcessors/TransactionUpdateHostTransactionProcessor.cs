/*
 * Forwards a transaction update to the host with HostData mapped directly from the request. On
 * completion it maps the response from the request, fills it from the completion args and attaches
 * the host logs. It then traces the transaction id, the Express response message and the
 * response's transaction time. Host errors use the inherited handling.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;
using Log = TriPos.Shared.Logging.Log;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class TransactionUpdateHostTransactionProcessor : HostTransactionProcessorBase<TransactionUpdateRequestDto, TransactionUpdateResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public TransactionUpdateHostTransactionProcessor(IHost host, TransactionUpdateRequestDto request, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<TransactionUpdateRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<TransactionUpdateRequestDto, TransactionUpdateResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);

            Response.Processor.Logs = HostLogs;

            // Logged after Response is built, so the date and time read here is the populated
            // value rather than an empty one.
            Log.Trace("TransactionUpdate Response Information: \n"
                + $"transactionId = {hostCompletedArgs.TransactionId} \n"
                + $"statusCode = {hostCompletedArgs.ExpressResponseMessage} \n"
                + $"transactionDateTime = {Response.TransactionDateTime}",
                this.Request);
        }
    }
}
