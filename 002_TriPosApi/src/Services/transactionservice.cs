/*
 * Reads and updates the transaction settings stored at the TriPos config location named in master
 * configuration. Get loads the stored setting and maps it into the response. Put validates the tip
 * and cash selections on the request, merges the request over the master config's Transaction
 * section, and persists the result through the settings manager. It then reads the stored setting
 * back for the response. Both methods catch every exception and report it as a response error
 * rather than rethrowing.
 */
using System;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings;
using TriPos.Pipeline.Settings.Models;
using ServiceStack;
using ServiceStack.FluentValidation;
using ServiceStack.FluentValidation.Results;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Services;
using TriPos.Pipeline.Common;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class TransactionService : TriPosCloudService
    {
        /// <summary>
        /// Loads and saves the transaction setting at a given config location; both Get and Put use
        /// it.
        /// </summary>
        private readonly ISettingsManager<TransactionSetting> transactionSettingsManager;
        /// <summary>
        /// Builds the setting to persist by merging an update request over an existing transaction
        /// config.
        /// </summary>
        private readonly IConfigBuilder<TransactionConfig, UpdateTransactionConfigurationRequest,TransactionSetting> configBuilder;
        private readonly IConfigFactory configFactory;

        public TransactionService(IConfigFactory configFactory, ISettingsManager<TransactionSetting> transactionSettingsManager, IConfigBuilder<TransactionConfig, UpdateTransactionConfigurationRequest, TransactionSetting> configBuilder)
        {
            this.transactionSettingsManager = transactionSettingsManager;
            this.configBuilder = configBuilder;
            this.configFactory = configFactory;
        }

        public GetTransactionConfigurationResponse Get(GetTransactionConfigurationRequest request)
        {
            var response = new GetTransactionConfigurationResponse(this.Request);

            using (new LoggingContext(request, response))
            {
                try
                {
                    // Master config is fetched on each call to get the location that the settings
                    // are read from.
                    var globalSettings = configFactory.GetMasterConfig();
                    var transactionConfig = this.transactionSettingsManager.GetSetting(globalSettings.TriPosConfigLocation);

                    if (transactionConfig == null)
                    {
                        response.AddError("Could not retrieve transaction settings.", "");
                    }

                    response.PopulateUsing(transactionConfig);
                }
                catch (Exception e)
                {
                    Log.Error(LogMessages.GetError, e, request);

                    response.AddError(e, "", "");
                }
            }
            
            return response;
        }

        public UpdateTransactionConfigurationResponse Put(UpdateTransactionConfigurationRequest request)
        {
            // Starts false so that every failure path, including an exception, reports the update
            // as not applied.
            var response = new UpdateTransactionConfigurationResponse(this.Request)
            {
                TransactionSettingsUpdated = false
            };

            using (new LoggingContext(request, response))
            {
                try
                {
                    var globalSettings = configFactory.GetMasterConfig();

                    // Both validations run before the merge, so a rejected selection throws into
                    // the catch and nothing is written.
                    request.ValidateTipSelections();
                    request.ValidateCashSelections();
                    var transactionConfig = this.configBuilder.MergeConfig(globalSettings.Transaction, request);
                    
                    // A failed write adds an error but does not stop the method; the settings are
                    // still read back so the caller sees what is stored.
                    if (!this.transactionSettingsManager.Update(transactionConfig, globalSettings.TriPosConfigLocation))
                    {
                        response.AddError("Unable to update transaction settings.", "");
                    }
                    else
                    {
                        response.TransactionSettingsUpdated = true;
                    }

                    // Reads back from storage instead of echoing the merged config, so the
                    // response reflects what was persisted.
                    var transactionSettings =
                        this.transactionSettingsManager.GetSetting(globalSettings.TriPosConfigLocation);

                    if (transactionSettings == null)
                    {
                        response.AddError("Could not retrieve transaction settings.", "");
                    }

                    response.PopulateUsing(transactionSettings);
                }
                catch (Exception e)
                {
                    Log.Error(LogMessages.PutError, e, request);

                    response.AddError(e, "", "");
                }
            }

            return response;
        }
    }
}
