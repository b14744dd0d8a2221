/*
 * Sends an authorization against a stored payment account, building HostData from the request and
 * then filling it from the request's configuration. The response is mapped from the request,
 * populated from the host's completion args and given the host logs; errors use the inherited
 * handling.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class PaymentAccountAuthorizationHostTransactionProcessor : HostTransactionProcessorBase<PaymentAccountAuthorizationRequestDto, PaymentAccountAuthorizationResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public PaymentAccountAuthorizationHostTransactionProcessor(IHost host, PaymentAccountAuthorizationRequestDto request, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            HostData hostData = triPosMapper.Map<PaymentAccountAuthorizationRequestDto, HostData>(Request)
                .PopulateUsing(Request.Configuration);
            // Set after mapping and configuration so it overrides whatever environment code either
            // of them put there.
            hostData.TerminalEnvironmentCode = TerminalEnvironmentCode.LocalAttended;
            return hostData;
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<PaymentAccountAuthorizationRequestDto, PaymentAccountAuthorizationResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);

            Response.Processor.Logs = HostLogs;
        }
    }
}
