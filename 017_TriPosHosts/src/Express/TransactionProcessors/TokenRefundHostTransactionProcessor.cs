/*
 * Refunds against a card token, mapping the request into HostData and then applying the request's
 * configuration. The response is mapped from the request in one statement and populated from the
 * completion args in the next, then given the host logs; errors use the inherited handling.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class TokenRefundHostTransactionProcessor : HostTransactionProcessorBase<TokenRefundRequestDto, TokenRefundResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public TokenRefundHostTransactionProcessor(IHost host, TokenRefundRequestDto request, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            HostData hostData = triPosMapper.Map<TokenRefundRequestDto, HostData>(Request)
                .PopulateUsing(Request.Configuration);
            // Assigned last so local attended replaces any environment code from the mapping or
            // configuration.
            hostData.TerminalEnvironmentCode = TerminalEnvironmentCode.LocalAttended;
            return hostData;
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<TokenRefundRequestDto, TokenRefundResponseDto>(Request);
            Response.PopulateUsing(hostCompletedArgs);

            Response.Processor.Logs = HostLogs;
        }
    }
}
