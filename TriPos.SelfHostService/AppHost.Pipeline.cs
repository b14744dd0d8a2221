using Funq;
using TriPos.PinPads.Common;
using TriPos.Pipeline;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Services;
using TriPos.Pipeline.Settings;
using TriPos.Shared.Utilities;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// Classes of TriPos.Pipeline the services take: lanes and their PIN pad connections, lane settings, store and forward,
    /// the sale / authorization pipeline factories (one per use, as their pipelines) and the triPOS set-up run at start.
    /// </summary>
    public partial class AppHost
    {
        partial void ConfigurePipeline(Container container)
        {
            container.RegisterAutoWired<PinPadConnectionPool>();
            container.Register<IPinPadConnectionPool>(c => c.Resolve<PinPadConnectionPool>());
            container.Register<ILaneStatusNotifier>(c => c.Resolve<PinPadConnectionPool>());
            container.RegisterAutoWiredAs<LaneProvider, ILaneProvider>();
            container.RegisterAutoWiredAs<LaneContextProvider, ILaneContextProvider>();
            container.RegisterAutoWiredAs<LaneSettingRepository, ILaneSettingRepository>();
            container.RegisterAutoWiredAs<LaneSettingsPipeline, ILaneSettingsPipeline>();
            container.RegisterAutoWiredAs<StoreAndForwardService, IStoreAndForwardService>();
            container.RegisterAutoWiredAs<SalePipelineFactory, ISalePipelineFactory>().ReusedWithin(ReuseScope.None);
            container.RegisterAutoWiredAs<AuthorizationPipelineFactory, IAuthorizationPipelineFactory>().ReusedWithin(ReuseScope.None);

            if (EnvironmentUtility.IsCloud())
            {
                container.RegisterAutoWiredAs<CloudTriPosSetup, ITriPosSetup>();
            }
            else
            {
                container.RegisterAutoWiredAs<TriPosSetup, ITriPosSetup>();
            }
        }
    }
}
