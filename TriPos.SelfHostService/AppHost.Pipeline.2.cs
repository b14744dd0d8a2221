using Funq;
using TriPos.Pipeline;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Services;
using TriPos.Shared.Utilities;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// Classes of TriPos.Pipeline the services take: store and forward, the sale / authorization pipeline
    /// factories (one per use, as their pipelines) and the cloud set-up.
    /// </summary>
    public partial class AppHost
    {
        partial void ConfigurePipelineFactories(Container container)
        {
            container.RegisterAutoWiredAs<StoreAndForwardService, IStoreAndForwardService>();
            container.RegisterAutoWiredAs<SalePipelineFactory, ISalePipelineFactory>().ReusedWithin(ReuseScope.None);
            container.RegisterAutoWiredAs<AuthorizationPipelineFactory, IAuthorizationPipelineFactory>().ReusedWithin(ReuseScope.None);

            if (EnvironmentUtility.IsCloud())
            {
                container.RegisterAutoWiredAs<CloudTriPosSetup, ITriPosSetup>();
            }
        }
    }
}
