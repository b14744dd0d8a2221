using Funq;
using TriPos.Pipeline;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Processes.CardRead;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Services;
using TriPos.Shared.Utilities;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// Classes of TriPos.Pipeline the services, processes and operations take: store and forward, the sale / authorization
    /// pipeline factories (one per use, as their pipelines), the transaction flow factory, card reading, and the cloud set-up.
    /// </summary>
    public partial class AppHost
    {
        partial void ConfigurePipelineFactories(Container container)
        {
            container.RegisterAutoWiredAs<StoreAndForwardService, IStoreAndForwardService>();
            container.RegisterAutoWiredAs<SalePipelineFactory, ISalePipelineFactory>().ReusedWithin(ReuseScope.None);
            container.RegisterAutoWiredAs<AuthorizationPipelineFactory, IAuthorizationPipelineFactory>().ReusedWithin(ReuseScope.None);
            container.RegisterAutoWired<TransactionFlowFactory>();
            container.RegisterAutoWiredAs<ConfigurationDigest, IConfigurationDigest>();
            container.RegisterAutoWiredAs<CardDataProvider, ICardDataProvider>().ReusedWithin(ReuseScope.None);
            container.RegisterAutoWiredAs<CardInfoProvider, ICardInfoProvider>().ReusedWithin(ReuseScope.None);
            container.RegisterAutoWiredAs<FinancialCardFactory, IFinancialCardFactory>().ReusedWithin(ReuseScope.None);
            container.RegisterAutoWiredAs<NonFinancialCardFactory, INonFinancialCardFactory>().ReusedWithin(ReuseScope.None);

            if (EnvironmentUtility.IsCloud())
            {
                container.RegisterAutoWiredAs<CloudTriPosSetup, ITriPosSetup>();
            }
        }
    }
}
