/*
 * Chooses and starts the transaction flow that matches the processor named in the lane's host
 * configuration. The flow receives the same host and flow factory that were injected here. The
 * flow's task is returned without being awaited, so the caller awaits the whole flow and sees any
 * failure from it.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class CreateTransactionFlowOperation : Operation<ITransactionFlowDto>
    {
        private readonly IHost _host;
        private readonly TransactionFlowFactory _transactionFlowFactory;

        public CreateTransactionFlowOperation(IHost host, TransactionFlowFactory transactionFlowFactory)
        {
            _host = host;
            _transactionFlowFactory = transactionFlowFactory;
        }

        /// <summary>
        /// This method is not marked async, so an unsupported processor throws as soon as
        /// ExecuteAsync is called rather than through the returned task. Errors raised inside a
        /// flow surface only when the caller awaits the task.
        /// </summary>
        public override Task ExecuteAsync(ITransactionFlowDto data)
        {
            Task flowTask;
            // Each call builds a new flow instance, so no flow state is shared between
            // transactions. Gallaria uses the plain BaseTransactionFlow, and each other listed
            // processor has its own subclass.
            switch (data.Lane.Config.Host.Processor)
            {
                case ProcessorName.Gallaria:
                    flowTask = new BaseTransactionFlow(_host, _transactionFlowFactory).ExecuteAsync(data);
                    break;
                case ProcessorName.GallariaCanada:
                    flowTask = new GallariaCanadaTransactionFlow(_host, _transactionFlowFactory).ExecuteAsync(data);
                    break;
                case ProcessorName.Quarevo:
                    flowTask = new QuarevoTransactionFlow(_host, _transactionFlowFactory).ExecuteAsync(data);
                    break;
                case ProcessorName.TSYS:
                    flowTask = new TsysTransactionFlow(_host, _transactionFlowFactory).ExecuteAsync(data);
                    break;
                case ProcessorName.Chase:
                    flowTask = new ChaseTransactionFlow(_host, _transactionFlowFactory).ExecuteAsync(data);
                    break;
                case ProcessorName.Global:
                    flowTask = new GlobalTransactionFlow(_host, _transactionFlowFactory).ExecuteAsync(data);
                    break;
                default:
                    // Any processor value without a case here ends up in this branch, including
                    // one added to ProcessorName later.
                    throw new TransactionFlowException($"Processor: {data.Lane.Config.Host.Processor} not supported by triPOS.");
            }

            return flowTask;
        }
    }
}
