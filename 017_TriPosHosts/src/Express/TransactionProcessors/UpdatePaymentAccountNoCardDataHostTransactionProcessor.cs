/*
 * Sends a payment-account update without card data through the base class. Unlike the delete and
 * token processors, it never throws on failure: both completions and host errors become a
 * response.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Models;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class UpdatePaymentAccountNoCardDataHostTransactionProcessor :
        HostTransactionProcessorBase<UpdatePaymentAccountNoCardDataRequestDto, UpdatePaymentAccountNoCardDataResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public UpdatePaymentAccountNoCardDataHostTransactionProcessor(IHost host,
                                                                      UpdatePaymentAccountNoCardDataRequestDto request,
                                                                      ITriPOSMapper triPosMapper)
            : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<UpdatePaymentAccountNoCardDataRequestDto, HostData>(Request);
        }

        /// <summary>
        /// There is no approval check, so a declined completion still yields a populated response
        /// for the caller to inspect.
        /// </summary>
        internal override void UpdateResponse(Events.HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<UpdatePaymentAccountNoCardDataRequestDto, UpdatePaymentAccountNoCardDataResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);
            Response.Processor.Logs = HostLogs;
        }

        internal override void UpdateResponseAfterError(Events.HostErrorEventArgs hostErrorEventArgs)
        {
            // The same request mapping is used as on completion, but it is populated from the
            // error args instead, so callers get a response object rather than an exception.
            Response = triPosMapper.Map<UpdatePaymentAccountNoCardDataRequestDto, UpdatePaymentAccountNoCardDataResponseDto>(Request)
                .PopulateUsing(hostErrorEventArgs);
            Response.Processor.Logs = HostLogs;
        }
    }
}
