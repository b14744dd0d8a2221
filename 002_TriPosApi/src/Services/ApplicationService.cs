/*
 * Reads and updates the application configuration stored at the configured location, and rebuilds
 * the host's CORS setup after a successful update. Both handlers wrap their work in a logging
 * context and turn any exception into an error on the response instead of throwing. Put maps the
 * request to a setting and saves it. It then re-reads the stored setting so the response reflects
 * what is persisted, whether or not the save succeeded. The CORS rebuild runs only when the save
 * reports success.
 */
namespace TriPos.Api.Services
{
    using TriPos.Api.Common;
    using TriPos.Api.ServiceModels;
    using ServiceStack;
    using TriPos.Pipeline.Settings;
    using TriPos.Pipeline.Settings.Models;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Resources;
    using System;
    using System.Linq;

    [HeaderValidation]
    public class ApplicationService : TriPosCloudService
    {
        #region DI

        private readonly ISettingsManager<ApplicationSetting> applicationSettingsManager;
        private readonly MasterConfig masterConfig;
        private readonly ICorsAppHost appHost;
        private readonly ITriPOSMapper triPosMapper;

        public ApplicationService(MasterConfig masterConfig, ISettingsManager<ApplicationSetting> applicationSettingsManager, ICorsAppHost appHost, ITriPOSMapper triPosMapper)
        {
            applicationSettingsManager.ThrowIfArgIsNull(nameof(applicationSettingsManager));
            appHost.ThrowIfArgIsNull(nameof(appHost));

            this.applicationSettingsManager = applicationSettingsManager;
            this.masterConfig = masterConfig;
            this.appHost = appHost;
            this.triPosMapper = triPosMapper;
        }

        #endregion

        public GetApplicationConfigurationResponse Get(GetApplicationConfigurationRequest request)
        {
            var configsLocation = this.masterConfig.TriPosConfigLocation;
            var response = new GetApplicationConfigurationResponse(base.Request);

            using (new LoggingContext(request, response))
            {
                try
                {
                    var appSettings = this.applicationSettingsManager.GetSetting(configsLocation);

                    // A missing setting is only logged; it is not added as an error on the
                    // response, so this branch alone leaves the response free of error entries.
                    if (appSettings == null)
                    {
                        Log.Error(message: "Unable to retrieve application settings", request: request);
                    }

                    response.PopulateUsing(appSettings);
                }
                catch (Exception e)
                {
                    Log.Error(LogMessages.GetError, e, request);
                    response.AddError(exception: e);
                }
            }

            return response;
        }

        public UpdateApplicationConfigurationResponse Put(UpdateApplicationConfigurationRequest request)
        {
            var configsLocation = this.masterConfig.TriPosConfigLocation;
            // ApplicationUpdated starts false so every failure path, including an exception thrown
            // before the save, reports no update.
            var response = new UpdateApplicationConfigurationResponse(base.Request)
            {
                ApplicationUpdated = false
            };

            using (new LoggingContext(request, response))
            {
                try
                {
                    var setting = this.triPosMapper.Map<UpdateApplicationConfigurationRequest, ApplicationSetting>(request);

                    // A false return from Update adds an error and skips the CORS rebuild, but the
                    // stored settings are still read back below.
                    if (!this.applicationSettingsManager.Update(setting, configsLocation))
                    {
                        response.AddError("Unable to update application settings.");
                    }
                    else
                    {
                        response.ApplicationUpdated = true;
                        // The CORS rebuild runs after ApplicationUpdated is set, so an exception
                        // here is caught below while the response still says the update happened.
                        this.UpdateCorsPlugin(request.CorsAllowedOrigins);
                    }

                    // Re-reading after the update returns what the manager now holds rather than
                    // echoing the request values back.
                    var appSettings = this.applicationSettingsManager.GetSetting(configsLocation);

                    if (appSettings == null)
                    {
                        Log.Error(message: "Unable to retrieve application settings", request: request);
                    }

                    response.PopulateUsing(appSettings);
                }
                catch (Exception e)
                {
                    Log.Error(LogMessages.PutError, e, request);
                    response.AddError(exception: e);
                }
            }

            return response;
        }

        /// <summary>
        /// Swaps the host's CorsFeature for one built from the given origins. It removes the
        /// existing plugin if present, clears every global response header, then registers and adds
        /// the new plugin. Clearing all global headers, not only CORS ones, before Register keeps
        /// the old origins from lingering next to the new ones.
        /// </summary>
        private void UpdateCorsPlugin(string urls)
        {
            var globalCors = this.appHost.ServiceStackPlugins.FirstOrDefault(p => p is CorsFeature) as CorsFeature;
            if (globalCors != null)
            {
                this.appHost.ServiceStackPlugins.Remove(globalCors);
            }

            this.appHost.Config.GlobalResponseHeaders.Clear();

            var corsPlugin = this.appHost.CreateCorsFeature(urls);
            corsPlugin.Register(this.appHost);
            this.appHost.ServiceStackPlugins.Add(corsPlugin);
        }
    }
}
