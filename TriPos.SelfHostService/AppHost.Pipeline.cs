using Funq;
using LaneConfigurationStub;
using TriPos.PinPads.Common;
using TriPos.Pipeline;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Settings;
using TriPos.Shared.Utilities;
using Welsavo.TriPos.LaneConfiguration.Contracts.Interfaces;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// Classes of TriPos.Pipeline the services take: the lanes, their PIN pad connections and contexts, lane settings (in the cloud
    /// from the lane configuration service), and the triPOS set-up run at start (the rest is in AppHost.PipelineFactories.cs).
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

            if (!EnvironmentUtility.IsCloud())
            {
                container.RegisterAutoWiredAs<TriPosSetup, ITriPosSetup>();
            }
            else
            {
                // The lanes' settings from the lane configuration service; its stand-in keeps them in memory (stubs/LaneConfiguration).
                container.Register<ILaneConfigurationClient>(new InMemoryLaneConfigurationClient());
                container.RegisterAutoWiredAs<LaneConfigurationSettingsRetriever, ILaneConfigurationSettingsRetriever>();
            }
        }
    }
}
