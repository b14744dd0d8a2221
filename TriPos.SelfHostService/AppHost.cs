using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Funq;
using log4net.Config;
using ServiceStack;
using ServiceStack.FluentValidation;
using TriPos.Api.Common;
using TriPos.Configuration.ConfigPath;
using TriPos.Hosts;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads;
using TriPos.Pipeline;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Pipeline.Settings;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Host;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Requests;
using TriPos.Shared.Messaging;
using TriPos.Shared.Services;
using TriPos.Shared.Utilities;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// The triPOS web service host. Configure loads triPOS.config, sets up logging, the mappings and the container,
    /// subscribes the channel handlers and runs the triPOS set-up; the services of TriPos.Api then answer under /api.
    /// Registrations of classes that belong to one part are in the partial files AppHost.Cors.cs, AppHost.Exceptions.cs,
    /// AppHost.Filters.cs, AppHost.Api.cs (TriPos.Api), AppHost.Pipeline.cs and AppHost.PipelineFactories.cs (TriPos.Pipeline) and AppHost.PinPads.cs (TriPos.PinPads).
    /// </summary>
    public partial class AppHost : AppHostHttpListenerBase
    {
        /// <summary>
        /// Channels whose subscribers work on a clock (host connectivity, PIN pad connections, auto-published messages,
        /// automatic forward, each throttled by its own policy): an empty message is published on each every second.
        /// </summary>
        private static readonly Channel[] TimedChannels =
        {
            Channel.HeartBeat,
            Channel.NewPinPadConnectionManager,
            Channel.Sleep,
            Channel.AutomaticForwardEvent
        };

        private static readonly TimeSpan TimedChannelsInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The assemblies of the parts: services (TriPos.Api), processes and pipelines, PIN pads, hosts, shared.
        /// </summary>
        private static readonly Assembly[] TriPosAssemblies =
        {
            typeof(IConfigBuilder<,,>).Assembly,
            typeof(ITriPosSetup).Assembly,
            typeof(IPinPadFactory).Assembly,
            typeof(HostFactory).Assembly,
            typeof(MasterConfig).Assembly
        };

        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private Timer timedChannelsTimer;

        public AppHost() : base("triPOS", typeof(IConfigBuilder<,,>).Assembly)
        {
        }

        public IDistributedConfigFactory ConfigFactory { get; private set; }

        /// <summary>
        /// The address from triPOS.config server/listeningPort (and useHttps), on the loopback interface.
        /// </summary>
        public string ListeningUrl
        {
            get
            {
                var server = ConfigFactory.GetMasterConfig().Server;
                return $"{(server.UseHttps ? "https" : "http")}://127.0.0.1:{server.ListeningPort}/";
            }
        }

        public override void Configure(Container container)
        {
            XmlConfigurator.Configure();
            Log.Init();

            var triPosConfigLocation = TriPosConfigPathProvider.CreateWithDefaults().GetPathToValidTriPosConfig();
            ConfigFactory = new DistributedConfigFactory { TriPosConfigLocation = triPosConfigLocation };
            var masterConfig = ConfigFactory.GetMasterConfig();
            Log.Trace($"triPOS config: [{masterConfig.TriPosConfigLocation}], cloud mode: {EnvironmentUtility.IsCloud()}.");

            TriPOSMapper.RegisterMaps();

            container.Register<IDistributedConfigFactory>(ConfigFactory);
            container.Register<IConfigFactory>(ConfigFactory);
            container.Register(c => c.Resolve<IConfigFactory>().GetMasterConfig()).ReusedWithin(ReuseScope.None);
            container.Register<ITriPOSMapper>(new TriPOSMapper());
            container.Register(new HostConnectionStatus());
            container.RegisterAutoWired<HostFactory>();
            container.Register<IHostFactory>(c => c.Resolve<HostFactory>());
            container.Register(c => c.Resolve<HostFactory>().GetHost()).ReusedWithin(ReuseScope.None);
            container.Register<IVerificationAgent<ExpressHostConnectivityVerificationResult>>(c => new ExpressHostConnectivityVerificationAgent(
                HostUrlFactory.GetHostUrl(HostUrlFactory.TransactionNamespace, c.Resolve<MasterConfig>().Application.TestMode)));

            // Stored transactions and channel messages are kept in one SQLite file beside triPOS.config.
            var localStorageFile = Path.Combine(Path.GetDirectoryName(masterConfig.TriPosConfigLocation), "triPOS.db");
            container.Register<IStoredMessageRepository>(c => new StoredMessageRepository(localStorageFile));
            container.Register<IChannelMessageRepository>(c => new ChannelMessageRepository(localStorageFile));
            container.RegisterAutoWiredAs<NullPreReadQuickChipDataService, IPreReadQuickChipDataService>();
            if (EnvironmentUtility.IsCloud())
            {
                container.RegisterAutoWiredAs<CloudPinPadProvider, IPinPadProvider>();
            }
            else
            {
                container.RegisterAutoWiredAs<DistributedPinPadProvider, IPinPadProvider>();
            }
            container.Register(new RejectOfflineApprovalFeatureFlag(false));
            container.Register(new StandarizedFlowFeatureFlag(masterConfig.Application.GetEnableStandardizeTransactionFeatureFromAppConfig()));

            // Every closed implementation in the parts: processes, pipelines and their operations are stateful, so one per use;
            // validators (IValidator<T> per AbstractValidator<T>) and settings managers are shared.
            RegisterClosedImplementations(container, typeof(IProcessRequest<,>), ReuseScope.None);
            RegisterClosedImplementations(container, typeof(IPipeline<,>), ReuseScope.None);
            RegisterClosedImplementations(container, typeof(IOperation<>), ReuseScope.None);
            RegisterClosedImplementations(container, typeof(ISettingsManager<>), ReuseScope.Container);
            RegisterClosedImplementations(container, typeof(IConfigBuilder<,,>), ReuseScope.Container);
            RegisterClosedImplementations(container, typeof(IValidator<>), ReuseScope.Container);

            ConfigureCors(container);
            ConfigureExceptionHandlers(container);
            ConfigureFilters(container);
            ConfigureApi(container);
            ConfigurePipeline(container);
            ConfigurePipelineFactories(container);
            ConfigurePinPads(container);

            var channelMessageService = ConfigureMessaging(container);

            container.TryResolve<ITriPosSetup>()?.InitializeTriPos(cancellation.Token);
            // The clock's first pass runs now, so the lanes' PIN pads exist and the host's state is known before the program listens.
            PublishTimedChannels(channelMessageService);

            timedChannelsTimer = new Timer(_ => PublishTimedChannels(channelMessageService), null, TimedChannelsInterval, Timeout.InfiniteTimeSpan);
        }

        public override void Dispose()
        {
            cancellation.Cancel();
            timedChannelsTimer?.Dispose();
            base.Dispose();
        }

        partial void ConfigureCors(Container container);

        partial void ConfigureExceptionHandlers(Container container);

        partial void ConfigureFilters(Container container);

        partial void ConfigureApi(Container container);

        partial void ConfigurePipeline(Container container);

        partial void ConfigurePipelineFactories(Container container);

        partial void ConfigurePinPads(Container container);

        /// <summary>
        /// Subscribes every [SubscribeHandlerToChannels] class of the parts (distributed-only ones not in cloud mode)
        /// to its channels; a subscriber that can't be made (dependencies not registered or failing) is logged and left out.
        /// </summary>
        private ChannelMessageService ConfigureMessaging(Container container)
        {
            var catalog = new ChannelSubscriberCatalog(new Dictionary<string, IList<IChannelSubscriber>>());
            var channelMessageService = new ChannelMessageService(catalog);
            container.Register<IChannelSubscriberCatalog>(catalog);
            container.Register<IChannelMessageService>(channelMessageService);
            container.Register(channelMessageService.GetMessagePublisher());

            var subscriberTypes = TriPosAssemblies.SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IChannelSubscriber).IsAssignableFrom(t))
                .Where(t => t.IsDefined(typeof(SubscribeHandlerToChannelsAttribute), false))
                .Where(t => !EnvironmentUtility.IsCloud() || !t.IsDefined(typeof(DistributedOnlyAttribute), false));

            foreach (var type in subscriberTypes)
            {
                IChannelSubscriber subscriber;
                try
                {
                    subscriber = (IChannelSubscriber)container.CreateInstance(type);
                }
                catch (ResolutionException e)
                {
                    Log.Error($"Channel subscriber {type.FullName} is left out: {e.Message}");
                    continue;
                }
                catch (Exception e)
                {
                    Log.Error($"Channel subscriber {type.FullName} is left out: {e.Message}", e);
                    continue;
                }

                foreach (var channel in type.GetCustomAttribute<SubscribeHandlerToChannelsAttribute>().SubscribedChannels)
                {
                    catalog.AddSubscriptionToChannel(channel.ToString(), subscriber);
                }
            }

            return channelMessageService;
        }

        private void PublishTimedChannels(IChannelMessageService channelMessageService)
        {
            if (cancellation.IsCancellationRequested)
            {
                return;
            }

            foreach (var channel in TimedChannels)
            {
                channelMessageService.Publish(channel, new ChannelMessage { SentToChannel = channel.ToString() });
            }

            // Armed again only now, so a slow handler never runs twice at once.
            if (!cancellation.IsCancellationRequested)
            {
                timedChannelsTimer?.Change(TimedChannelsInterval, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Registers each concrete class of the parts that implements a closed form of the open generic interface,
        /// as every such closed interface and as itself (factories take some of them by class).
        /// </summary>
        private static void RegisterClosedImplementations(Container container, Type openInterface, ReuseScope scope)
        {
            var implementations = TriPosAssemblies.SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition);

            foreach (var type in implementations)
            {
                var services = type.GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == openInterface)
                    .ToList();

                if (services.Count == 0)
                {
                    continue;
                }

                foreach (var service in services.Concat(new[] { type }))
                {
                    container.Register(service, c => CreateWithOperations(c, type)).ReusedWithin(scope);
                }
            }
        }

        /// <summary>
        /// Creates the class with its dependencies; a pipeline gets a new instance of each of its OperationTypes, in order.
        /// </summary>
        private static object CreateWithOperations(Container container, Type type)
        {
            var instance = container.CreateInstance(type);
            (instance as IPipelineOperationDependent)?.RegisterOperations(t => CreateWithOperations(container, t));
            return instance;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
