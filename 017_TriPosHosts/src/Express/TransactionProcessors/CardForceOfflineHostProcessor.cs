/*
 * Forwards a card force-offline request to the host, mapping the request alone into HostData with
 * no card data added. A completed host call builds the response from the request and fills it from
 * the completion args. A host error keeps the inherited error handling and then flags the response
 * so callers can see the host failed.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class CardForceOfflineHostProcessor
        : HostTransactionProcessorBase<CardForceOfflineRequestDto, CardForceOfflineResponseDto>

    {
        private readonly ITriPOSMapper triPosMapper;

        public CardForceOfflineHostProcessor(IHost host, CardForceOfflineRequestDto request, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<CardForceOfflineRequestDto, HostData>(Request);
        }

        internal override void UpdateResponseAfterError(HostErrorEventArgs hostErrorEventArgs)
        {
            // Runs first so the failure flag is set on whatever response the inherited handling
            // produced.
            base.UpdateResponseAfterError(hostErrorEventArgs);
            Response.EncounteredHostFailure = true;
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            Response = triPosMapper.Map<CardForceOfflineRequestDto, CardForceOfflineResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);
            Response.Processor.Logs = HostLogs;
        }
    }
}
