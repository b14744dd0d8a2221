/*
 * Runs a BIN lookup through the host, mapping the request and the card data into HostData. On
 * completion, a response is built only when the host returns enhanced BIN data marked as found.
 * Every other outcome leaves Response null instead of producing an error response, and that
 * includes host errors, so callers must read null as "no BIN information".
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class BinQueryHostTransactionProcessor : HostTransactionProcessorBase<BinQueryRequestDto, BinQueryResponseDto>
    {
        private readonly CardData cardData;
        private readonly ITriPOSMapper triPosMapper;

        public BinQueryHostTransactionProcessor(IHost host, BinQueryRequestDto request, CardData cardData, ITriPOSMapper triPosMapper) : base(host, request)
        {
            this.cardData = cardData;
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<BinQueryRequestDto, HostData>(Request)
                   .PopulateUsing(cardData);
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {
            // A missing EnhancedBin and one with Found false both give a null Response; the null
            // test comes first so Found is never read on a null object.
            if (hostCompletedArgs.EnhancedBin == null || !hostCompletedArgs.EnhancedBin.Found)
            {
                Response = null;
                return;
            }

            Response = triPosMapper.Map<BinQueryRequestDto, BinQueryResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs)
                .PopulateUsing(hostCompletedArgs.EnhancedBin);

            Response.Processor.Logs = HostLogs;
        }

        internal override void UpdateResponseAfterError(HostErrorEventArgs hostErrorEventArgs)
        {
            Response = null;
        }
    }
}
