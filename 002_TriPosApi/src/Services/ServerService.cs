/*
 * Reads and updates the server settings kept at the master config's configuration location. GET
 * loads the current setting and copies it onto the response. PUT first validates the request and
 * throws on failure. It then maps the request to a setting, asks the settings manager to store it,
 * and reloads the stored setting so the response shows what is now saved. In both handlers,
 * exceptions inside the try blocks are logged and added to the response instead of being thrown.
 */
using ServiceStack;
using System;
using System.Linq;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Settings;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Configuration;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class ServerService : TriPosCloudService
    {
        private readonly MasterConfig masterConfig;
        private readonly ISettingsManager<ServerSetting> serverSettingsManager;
        private readonly IValidationProvider validationProvider;
        private readonly ITriPOSMapper triPosMapper;

        public ServerService(MasterConfig masterConfig, ISettingsManager<ServerSetting> serverSettingsManager,
            IValidationProvider validationProvider, ITriPOSMapper triPosMapper)
        {
            this.serverSettingsManager = serverSettingsManager;
            this.validationProvider = validationProvider;
            this.triPosMapper = triPosMapper;
            this.masterConfig = masterConfig;
        }

        public GetServerConfigurationResponse Get(GetServerConfigurationRequest request)
        {
            var apiResponse = new GetServerConfigurationResponse(Request);

            using (new LoggingContext(request, apiResponse))
            {
                try
                {
                    var serverSetting = serverSettingsManager.GetSetting(masterConfig.TriPosConfigLocation);
                    apiResponse.PopulateUsing(serverSetting);
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.GetError, ex, request);
                    apiResponse.AddError(ex);
                }
            }

            return apiResponse;
        }

        public UpdateServerConfigurationResponse Put(UpdateServerConfigurationRequest request)
        {
            // ServerUpdated starts false, so an exception raised before the update call leaves the
            // response reporting no change.
            var apiResponse = new UpdateServerConfigurationResponse(Request)
            {
                ServerUpdated = false,
            };

            using (new LoggingContext(request, apiResponse))
            {
                // Validation failures are thrown before the try block, so they escape the handler
                // instead of becoming response errors like failures further down.
                var validationResult = validationProvider.Validate(request);
                if (!validationResult.IsValid)
                {
                    throw new RequestValidationException(string.Join(", ",
                        validationResult.Errors.Select(e => e.ErrorMessage)));
                }

                try
                {
                    UpdateServerSetting(request, apiResponse);

                    // The setting is read back even when the update returned false, so the
                    // response carries the stored values in either case.
                    var serverSetting = serverSettingsManager.GetSetting(masterConfig.TriPosConfigLocation);
                    apiResponse.PopulateUsing(serverSetting);
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.PutError, ex, request);
                    apiResponse.AddError(ex);
                }
            }

            return apiResponse;
        }

        /// <summary>
        /// Update reports whether the save succeeded. A false result is recorded as an error on the
        /// response but does not throw, so Put still goes on to reload the setting.
        /// </summary>
        private void UpdateServerSetting(UpdateServerConfigurationRequest apiRequest,
            UpdateServerConfigurationResponse apiResponse)
        {
            var serverSetting = triPosMapper.Map<UpdateServerConfigurationRequest, ServerSetting>(apiRequest);
            apiResponse.ServerUpdated = serverSettingsManager.Update(serverSetting, masterConfig.TriPosConfigLocation);
            if (!apiResponse.ServerUpdated) apiResponse.AddError("Unable to update server settings.");
        }
    }
}
