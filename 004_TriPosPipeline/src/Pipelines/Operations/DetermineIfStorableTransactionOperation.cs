/*
 * Flags a transaction for offline store-and-forward handling when the injected service says it
 * should be stored. The flag is only ever set to true here, so an earlier true value is kept even
 * when the service now says no.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Services;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class DetermineIfStorableTransactionOperation : Operation<IStorableTransaction>
    {
        private readonly IStoreAndForwardService storeAndForwardService;

        public DetermineIfStorableTransactionOperation(IStoreAndForwardService storeAndForwardService)
        {
            this.storeAndForwardService = storeAndForwardService;
        }

        public override Task ExecuteAsync(IStorableTransaction data)
        {
            if (this.storeAndForwardService.ShouldStoreTransaction(data))
            {
                data.CustomFlow.IsOfflineTransaction = true;
            }

            // The work is synchronous, so an already completed task is returned.
            return Task.FromResult(0);
        }
    }
}
