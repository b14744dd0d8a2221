/*
 * Sends a sale against a stored payment account, mapping the request into HostData and then
 * layering in the request's configuration. On completion the response is mapped from the request,
 * filled from the host args and given the host logs; errors use the inherited handling.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class PaymentAccountSaleHostTransactionProcessor : HostTransactionProcessorBase<PaymentAccountSaleRequestDto, PaymentAccountSaleResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public PaymentAccountSaleHostTransactionProcessor(IHost host, PaymentAccountSaleRequestDto request, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            HostData hostData = triPosMapper.Map<PaymentAccountSaleRequestDto, HostData>(Request)
                .PopulateUsing(Request.Configuration);
            // Assigned after configuration is applied, so this value wins over any environment
            // code from the mapping.
            hostData.TerminalEnvironmentCode = TerminalEnvironmentCode.LocalAttended;
            return hostData;
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<PaymentAccountSaleRequestDto, PaymentAccountSaleResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);

            Response.Processor.Logs = HostLogs;
        }
    }
}
