/*
 * Authorizes against a card token, building HostData from the request and then from its
 * configuration. A completed host call yields a response mapped from the request, populated from
 * the completion args and carrying the host logs; host errors go through the inherited handling.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class TokenAuthorizationHostTransactionProcessor : HostTransactionProcessorBase<TokenAuthorizationRequestDto, TokenAuthorizationResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public TokenAuthorizationHostTransactionProcessor(IHost host, TokenAuthorizationRequestDto request, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            HostData hostData = triPosMapper.Map<TokenAuthorizationRequestDto, HostData>(Request)
                .PopulateUsing(Request.Configuration);
            // Set after the configuration step so a configured environment code cannot override
            // local attended.
            hostData.TerminalEnvironmentCode = TerminalEnvironmentCode.LocalAttended;
            return hostData;
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<TokenAuthorizationRequestDto, TokenAuthorizationResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);

            Response.Processor.Logs = HostLogs;
        }
    }
}
