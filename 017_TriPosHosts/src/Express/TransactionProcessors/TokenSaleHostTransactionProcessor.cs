/*
 * Runs a sale against a card token, building HostData from the request and its configuration and
 * then copying the request's auto-rental data across. On completion the response is mapped from
 * the request, filled from the host args and given the host logs; errors use the inherited
 * handling.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class TokenSaleHostTransactionProcessor : HostTransactionProcessorBase<TokenSaleRequestDto, TokenSaleResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public TokenSaleHostTransactionProcessor(IHost host, TokenSaleRequestDto request, ITriPOSMapper triPosMapper)
            : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            HostData hostData = triPosMapper.Map<TokenSaleRequestDto, HostData>(Request)
                .PopulateUsing(Request.Configuration);
            // The explicit cast throws if the request does not implement IAutoRentalCapableDto;
            // the null-conditional only turns a null request into a null AutoRental.
            hostData.AutoRental = ((IAutoRentalCapableDto)Request)?.AutoRental;
            hostData.TerminalEnvironmentCode = TerminalEnvironmentCode.LocalAttended;
            return hostData;
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<TokenSaleRequestDto, TokenSaleResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);

            Response.Processor.Logs = HostLogs;
        }
    }
}
