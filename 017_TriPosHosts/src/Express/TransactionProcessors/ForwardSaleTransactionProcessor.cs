/*
 * Builds a sale-forwarding response from the host's completion event, filling in the currency from
 * configuration and attaching the collected host logs.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Shared.Configuration;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class ForwardSaleTransactionProcessor : TransactionForwardHostTransactionProcessorBase
    {
        private readonly ITriPOSMapper triPosMapper;
        private readonly MasterConfig masterConfig;

        public ForwardSaleTransactionProcessor(IHost host, HostData hostData, ITriPOSMapper triPosMapper, MasterConfig masterConfig)
            : base(host, hostData)
        {
            this.triPosMapper = triPosMapper;
            this.masterConfig = masterConfig;
        }

        internal override void UpdateResponse(Events.HostCompletedEventArgs hostCompletedArgs)
        {
            // Unlike the request-based processors, the mapping starts from the completion args and
            // is then populated from the HostData this processor was built with.
            Response = triPosMapper.Map<Events.HostCompletedEventArgs, TransactionProcessResponse>(hostCompletedArgs).PopulateUsing(HostData);
            // Currency comes from MasterConfig, not from the host reply.
            Response.CurrencyCode = masterConfig.Transaction.CurrencyCode;
            Response.Processor.Logs = HostLogs;
        }
    }
}
