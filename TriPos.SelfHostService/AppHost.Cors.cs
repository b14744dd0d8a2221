using System.Collections.Generic;
using Funq;
using ServiceStack;
using TriPos.Api.Services;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// The host as the services' ICorsAppHost: the cross-origin feature from the application setting corsAllowedOrigins,
    /// which ApplicationService replaces when the setting is changed.
    /// </summary>
    public partial class AppHost : ICorsAppHost
    {
        public IList<IPlugin> ServiceStackPlugins => Plugins;

        public CorsFeature CreateCorsFeature(string origins)
        {
            return new CorsFeature(
                origins,
                allowedHeaders: "Content-Type, Accept, tp-authorization, tp-application-id, tp-application-name, tp-application-version, "
                                + "tp-request-id, tp-return-logs, tp-express-acceptor-id, tp-express-account-id, tp-express-account-token");
        }

        partial void ConfigureCors(Container container)
        {
            container.Register<ICorsAppHost>(this);

            var origins = ConfigFactory.GetMasterConfig().Application.CorsAllowedOrigins;
            if (!string.IsNullOrWhiteSpace(origins))
            {
                Plugins.Add(CreateCorsFeature(origins));
            }
        }
    }
}
