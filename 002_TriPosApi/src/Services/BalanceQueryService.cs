/*
 * Serves two groups of HTTP endpoints: a balance query that runs a BalanceQueryProcess against the
 * lane's host, and a read and update of the host configuration. For a balance, Post validates the
 * request and builds the process through CreateProcess. It then copies request fields and
 * per-request config overrides onto the process and its lane context, runs it, and fills the
 * response from either the errors or the results. RequestValidationException and
 * InvalidCredentialException escape to the caller; any other exception is logged and recorded as
 * an error on the response. HostService reads the master config for Get and writes through the
 * settings manager for Put.
 */
namespace TriPos.Api.Services
{
    using System;
    using System.Security.Authentication;
    using System.Threading.Tasks;

    using ServiceStack;

    using TriPos.Api.Common;
    using TriPos.Api.Exceptions;
    using TriPos.Api.Mapping;
    using TriPos.Api.ServiceModels;
    using TriPos.Api.Validators;
    using TriPos.Hosts.Interfaces;
    using TriPos.Pipeline;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Processes.Transactions.Processes;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Messaging;
    using TriPos.Shared.Models;
    using TriPos.Shared.Requests;
    using TriPos.Shared.Resources;

    using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
    using TriPos.Shared.Extensions;

    [HeaderValidation]
    public class BalanceQueryService : TriPosService
    {
        private readonly IMapToProcessDataStructures mapToProcessDataStructures;
        private readonly ILaneContextProvider laneContextProvider;

        private readonly IHost host;
        private readonly HostConnectionStatus hostConnectionStatus;

        private readonly IValidationProvider validator;


        /// <summary>
        /// Only the first two arguments are checked for null; host, hostConnectionStatus and
        /// validationProvider are stored as given.
        /// </summary>
        public BalanceQueryService(IMapToProcessDataStructures mapToProcessDataStructures, ILaneContextProvider laneContextProvider, IHost host, HostConnectionStatus hostConnectionStatus, IValidationProvider validationProvider)
        {
            mapToProcessDataStructures.ThrowIfArgIsNull(nameof(mapToProcessDataStructures));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.mapToProcessDataStructures = mapToProcessDataStructures;
            this.laneContextProvider = laneContextProvider;

            this.host = host;
            this.hostConnectionStatus = hostConnectionStatus;
            this.validator = validationProvider;

        }
        /// <summary>
        /// Resolves the lane for the identifier and wraps it, with the injected host and connection
        /// status, in a new process. Post passes the request itself here, so the request serves as
        /// the lane identifier.
        /// </summary>
        public virtual async Task<BalanceQueryProcess> CreateProcess(ILaneIdentifier laneIdentifier)
        {
            var lane = await this.laneContextProvider.GetLane(laneIdentifier);
            return new BalanceQueryProcess(lane, host, hostConnectionStatus);
        }

        public async Task<object> Post(BalanceRequest request)
        {
            // Created before the try block so that a failed request still returns this response,
            // carrying the error added in the catch.
            var response = new BalanceResponse(Request);


            using (new LoggingContext(request, response))
            {
                try
                {
                    // These checks sit inside the try, so the ArgumentNullException ends up as an
                    // error on the returned response rather than escaping Post.
                    if (request == null)
                    {
                        throw new ArgumentNullException(nameof(request), string.Format(ExceptionMessages.NullRequestExceptionMessage, nameof(BalanceRequest)));
                    }

                    if (request.LaneId == 0)
                    {
                        throw new InvalidRequestException("Invalid lane ID.");
                    }

                    var validationResult = validator.Validate(request);

                    // A null validation result counts as valid and processing continues.
                    if (validationResult != null && !validationResult.IsValid)
                    {
                        HandleValidationFailure(validationResult, request);
                    }

                    // The process is disposed when this block ends, after the response has been
                    // filled.
                    using (var process = await this.CreateProcess(request))
                    {
                        // Converts by the value's string form, ignoring case. If no
                        // CardHolderPresentCodeDto member matches, the transaction keeps its
                        // existing code.
                        if (Enum.TryParse(request.CardHolderPresentCode.ToString(), true, out CardHolderPresentCodeDto resultCode))
                        {
                            process.Transaction.CardHolderPresentCode = resultCode;
                        }

                        // Fills the application and credentials from the HTTP headers. An
                        // InvalidCredentialException raised while doing so is rethrown by the
                        // catch below.
                        this.ParseHttpHeadersAndValidate(process.Application, process.Credentials);

                        process.ClerkNumber = request.ClerkNumber;
                        process.Transaction.ReferenceNumber = request.ReferenceNumber;
                        process.ShiftId = request.ShiftId;
                        process.TicketNumber = request.TicketNumber;
                        process.TransactionData.StoreCard = new StoreCardDto().PopulateUsing(request.StoreCard);
                        process.InvokeManualEntry = request.InokeManualEntry;
                        // When EbtType is null, the null-conditional call leaves process.EbtType
                        // null.
                        process.EbtType = request.EbtType?.ParseToEnum<TriPos.Shared.Common.EbtTypeSelection>();

                        process.GiftProgramType = request.GiftProgramType;
                        process.GiftCardProgram= request.GiftCardProgram;

                        // Defaulted so that RequestConfigToPipeline always receives a
                        // configuration object.
                        if (request.Configuration == null)
                        {
                            request.Configuration = new RequestConfiguration();
                        }

                        if (!string.IsNullOrEmpty(request.IsCscSupported))
                        {
                            // The value must parse as a bool, such as "true" or "False", but the
                            // raw string is stored, not the parsed result.
                            if(!bool.TryParse(request.IsCscSupported, out bool result))
                            {
                                throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                            }

                            // The override is written to a shallow copy of the Transaction config,
                            // so the object the lane config held before is left unchanged.
                            process.LaneContext.Config.Transaction = process.LaneContext.Config.Transaction.CloneShallow();
                            process.LaneContext.Config.Transaction.IsCscSupportedBacking = request.IsCscSupported;
                        }

                        if (!string.IsNullOrEmpty(request.IsGiftSupported))
                        {
                            if (!bool.TryParse(request.IsGiftSupported, out bool result))
                            {
                                throw new RequestValidationException(ExceptionMessages.InvalidValueIsGiftSupported);
                            }
                            process.LaneContext.Config.Transaction.IsGiftSupportedBacking = request.IsGiftSupported;
                        }

                        // Runs after the CSC and gift overrides, so the mapping sees the lane
                        // config as already overridden.
                        this.mapToProcessDataStructures.RequestConfigToPipeline(request.Configuration, process.LaneContext.Config, process.TransactionData);
                        var processResponse = await process.ProcessAsync();
                        // Any error selects UpdateResult, which also receives the host config.
                        // Otherwise the response is filled first from the process result and then
                        // from the lane config.
                        if (processResponse.Errors.Count > 0)
                        {
                            response.UpdateResult(processResponse, process.LaneContext.Config?.Host);
                        }
                        else
                        {
                            response.PopulateUsing(processResponse);
                            response.PopulateUsing(process.LaneContext.Config);
                        }
                        // Set in both branches, from the credentials the headers filled.
                        response.MerchantId = process.Credentials.AcceptorId;
                    }
                }
                catch (RequestValidationException)
                {
                    throw;
                }
                catch (InvalidCredentialException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // The error is logged, its message is also appended to the processor logs when
                    // a Processor section exists, and it is then recorded on the response.
                    Log.Error(LogMessages.PostError, ex, request);
                    response.Processor?.Logs.Add(ex.Message);

                    response.AddError(ex);
                }
            }

            return response;
        }
    }
    [HeaderValidation]
    public class HostService : TriPosCloudService
    {
        private readonly MasterConfig masterConfig;

        private readonly Pipeline.Settings.ISettingsManager<Pipeline.Settings.Models.HostSetting> hostSettingsManager;

        public HostService(MasterConfig masterConfig, Pipeline.Settings.ISettingsManager<Pipeline.Settings.Models.HostSetting> hostSettingsManager)
        {
            this.hostSettingsManager = hostSettingsManager;
            this.masterConfig = masterConfig;
        }

        /// <summary>
        /// Copies the master config's Host section onto the response by matching property names.
        /// </summary>
        public GetHostConfigurationResponse Get(GetHostConfigurationRequest request)
        {
            var response = new GetHostConfigurationResponse(this.Request);

            using (var loggingContext = new LoggingContext(request, response))
            {
                try
                {
                    response.PopulateWith(this.masterConfig.Host);
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.GetError, ex, request);
                    response.AddError(ex);
                }
            }

            return response;
        }

        public UpdateHostConfigurationResponse Put(UpdateHostConfigurationRequest request)
        {
            var response = new UpdateHostConfigurationResponse(this.Request);
            // Stays false unless the settings manager reports a successful update.
            response.HostUpdated = false;

            using (var loggingContext = new LoggingContext(request, response))
            {
                // Read outside the try, so it is the same location for the update and the
                // read-back.
                string tripConfigLocation = masterConfig.TriPosConfigLocation;

                try
                {
                    // A null request throws inside the try and is therefore returned as a response
                    // error.
                    request.ThrowIfArgIsNull(nameof(request));

                    Pipeline.Settings.Models.HostSetting newHostSettings = request.CreateHostSettingFromThis();

                    // A false return is reported as a plain error message; no exception is thrown.
                    if (!hostSettingsManager.Update(newHostSettings, tripConfigLocation))
                    {
                        response.AddError("Unable to update host settings.");
                    }
                    else
                    {
                        // The response reflects the setting as read back from storage, not the
                        // values in the request.
                        response.PopulateWith(hostSettingsManager.GetSetting(tripConfigLocation));
                        response.HostUpdated = true;
                    }

                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.PutError, ex, request);
                    response.AddError(ex);
                }
            }

            return response;
        }

    }
}
