/*
 * Handles card payment accounts: creating one in Post, updating it in Put and deleting it in
 * Delete. Creating an account, or updating it with card data, builds a
 * CardPaymentAccountInitializeDto seeded with the lane's host credentials and runs the shared card
 * payment account pipeline. Updating without card data, and deleting, convert the request into a
 * DTO for their own dedicated process. The laneContext field is assigned in Post and Put and read
 * later by the card-data update path. Address null checks only log warnings, and Delete has no
 * catch block.
 */
namespace TriPos.Api.Services
{
    using System;
    using System.Linq;
    using System.Security.Authentication;
    using System.Threading.Tasks;

    using ServiceStack;
    using ServiceStack.Logging;

    using TriPos.Api.Common;
    using TriPos.Api.Exceptions;
    using TriPos.Api.ServiceModels;
    using TriPos.Api.Validators;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Pipelines;
    using TriPos.Pipeline.Pipelines.Dto;
    using TriPos.Pipeline.Processes.Transactions.Processes;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Models;
    using TriPos.Shared.Requests;
    using TriPos.Shared.Resources;


    [HeaderValidation]
    public class PaymentAccountService : TriPosService
    {
        private readonly MasterConfig masterConfig;

        private readonly IProcessRequest<UpdatePaymentAccountNoCardDataRequestDto, UpdatePaymentAccountNoCardDataResponseDto> updatePaymentAccountNoCardDataProcess;
        private readonly IProcessRequest<DeletePaymentAccountRequestDto, DeletePaymentAccountResponseDto> deletePaymentAccountProcess;

        private readonly ILaneContextProvider laneContextProvider;
        /// <summary>
        /// Not readonly: Post and Put assign it before use, and
        /// UpdatePaymentAccountWithCardDataAsync depends on Put having set it.
        /// </summary>
        private ILaneContext laneContext;

        private readonly IPipeline<CardPaymentAccountInitializeDto, CardPaymentAccountPipelineDto> paymentAccountPipeline;

        private readonly IValidationProvider ValidationProvider;

        public PaymentAccountService(MasterConfig masterConfig,
            IProcessRequest<UpdatePaymentAccountNoCardDataRequestDto, UpdatePaymentAccountNoCardDataResponseDto> updatePaymentAccountNoCardDataProcess,
            IProcessRequest<DeletePaymentAccountRequestDto, DeletePaymentAccountResponseDto> deletePaymentAccountProcess,
            ILaneContextProvider laneContextProvider,
            IPipeline<CardPaymentAccountInitializeDto, CardPaymentAccountPipelineDto> paymentAccountPipeline,
            IValidationProvider validationProvider)
        {
            this.masterConfig = masterConfig;
            this.updatePaymentAccountNoCardDataProcess = updatePaymentAccountNoCardDataProcess;
            this.deletePaymentAccountProcess = deletePaymentAccountProcess;
            this.laneContextProvider = laneContextProvider;
            this.paymentAccountPipeline = paymentAccountPipeline;
            this.ValidationProvider = validationProvider;
        }

        public async Task<object> Post(CreatePaymentAccountCreditRequest request)
        {
            var response = new CreatePaymentAccountCreditResponse(Request);
            using (new LoggingContext(request, response))
            {

                try
                {
                    // Resolved first because the CSC override, the manual-entry check and the
                    // credentials below all read this lane's config.
                    this.laneContext = await this.laneContextProvider.GetLane(request);

                    // Same rule as the balance query: the value must parse as a bool, the raw
                    // string is stored, and it goes onto a shallow copy of the Transaction config.
                    if (!string.IsNullOrEmpty(request?.IsCscSupported))
                    {
                        if (!bool.TryParse(request.IsCscSupported, out bool result))
                        {
                            throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                        }

                        laneContext.Config.Transaction = laneContext.Config.Transaction.CloneShallow();
                        laneContext.Config.Transaction.IsCscSupportedBacking = request.IsCscSupported;
                    }
                    
                    // A null request throws ArgumentNullException here, which the catch below
                    // records on the response.
                    ValidateRequiredRequestFields(request);
                    if (string.IsNullOrWhiteSpace(request.PaymentAccountReferenceNumber)) throw new ArgumentNullException("paymentAccountReferenceNumber");
                    // A lane id of 0 is reported as a missing "laneId" argument.
                    if (request.LaneId == 0) throw new ArgumentNullException("laneId");

                    await PinPadHelper.ThrowIfManualEntryNotAllowed(request.InokeManualEntry, this.laneContext);

                    // When both expiration parts are sent, they are only warned about; neither is
                    // copied into the pipeline input.
                    if (request.ExpirationMonth != null && request.ExpirationYear != null)
                    {
                        Log.Warn(ExceptionMessages.WarningExpirationDateIgnored, request);
                    }

                    // Credentials = { ... } is a nested object initializer: it sets properties on
                    // the Credentials object the DTO already holds and does not assign a new one.
                    // The values are seeded from the lane's host config before the header parsing
                    // that follows.
                    var initializeDto = new CardPaymentAccountInitializeDto
                    {
                        RequestId = request.RequestId,
                        Credentials =
                        {
                            AcceptorId = laneContext.Config.Host.AcceptorId,
                            AccountId = laneContext.Config.Host.AccountId,
                            AccountToken = laneContext.Config.Host.AccountToken,
                            TerminalId = laneContext.Config.Host.TerminalId
                        },
                        Lane = this.laneContext,
                        PaymentAccountReferenceNumber = request.PaymentAccountReferenceNumber,
                        Transaction = new TransactionRequestTransactionSection
                        {
                            Address = ParseToAddressSection(request.Address)
                        }
                    };
                    ParseHttpHeadersAndValidate(initializeDto.Application, initializeDto.Credentials);
                    this.paymentAccountPipeline.InitializePipeline(initializeDto);
                    // Assigned on the same DTO instance that was passed to InitializePipeline.
                    initializeDto.InvokeManualEntry = request.InokeManualEntry;

                    if (request.Configuration != null)
                    {
                        // Only a positive retry count overrides the lane setting, and it is stored
                        // as a string; 3 becomes "3", while 0 or null leave the setting unchanged.
                        if (request.Configuration.CardReadRetries != null && request.Configuration.CardReadRetries > 0)
                        {
                            this.laneContext.Config.Transaction.CardReadRetriesBacking = Convert.ToString(request.Configuration.CardReadRetries);
                        }
                    }

                    var pipelineDto = await this.paymentAccountPipeline.ExecuteAsync();

                    // With a null pipeline response, the API response is returned without result
                    // data or an error.
                    if (pipelineDto.Response != null)
                    {
                        response.UpdateResult(pipelineDto.Response, initializeDto.Lane.Config?.Host);
                        response.MerchantId = initializeDto.Credentials.AcceptorId;
                    }
                }
                catch (InvalidCredentialException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.PostError, ex, request);
                    response.Processor?.Logs.Add(ex.Message);

                    response.AddError(ex);
                }
            }
            
            return response;
        }

        public async Task<object> Put(UpdatePaymentAccountCreditRequest apiRequest)
        {
            var apiResponse = new UpdatePaymentAccountCreditResponse(Request);

            using (new LoggingContext(apiRequest, apiResponse))
            {
                // Resolved outside the try block, so a failure here escapes Put instead of
                // becoming a response error.
                this.laneContext = await this.laneContextProvider.GetLane(apiRequest);
                try
                {
                    await UpdatePaymentAccountAsync(apiRequest, apiResponse);
                }
                catch (InvalidCredentialException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.PutError, ex, apiRequest);
                    apiResponse.AddError(ex);
                }
            }

            return apiResponse;
        }

        /// <summary>
        /// The nullable UpdateCardData flag must be present. True routes to the pipeline that reads
        /// the card, and false routes to the process that updates stored details only.
        /// </summary>
        private async Task UpdatePaymentAccountAsync(UpdatePaymentAccountCreditRequest apiRequest, UpdatePaymentAccountCreditResponse apiResponse)
        {
            ValidateRequiredRequestFields(apiRequest);

            if (string.IsNullOrWhiteSpace(apiRequest.PaymentAccountReferenceNumber)) throw new ArgumentNullException("paymentAccountReferenceNumber");
            if (string.IsNullOrWhiteSpace(apiRequest.PaymentAccountId)) throw new ArgumentNullException("paymentAccountId");
            if (!apiRequest.UpdateCardData.HasValue) throw new ArgumentNullException("updateCardData");

            if (apiRequest.UpdateCardData.Value)
            {
                await UpdatePaymentAccountWithCardDataAsync(apiRequest, apiResponse);
            }
            else
            {
                await UpdatePaymentAccountNoCardDataAsync(apiRequest, apiResponse);
            }
        }

        private async Task UpdatePaymentAccountWithCardDataAsync(UpdatePaymentAccountCreditRequest request, UpdatePaymentAccountCreditResponse apiResponse)
        {
            // Either expiration part, sent alone or together with the other, triggers the warning;
            // neither value is passed on.
            if (request.ExpirationMonth != null || request.ExpirationYear != null)
            {
                Log.Warn(ExceptionMessages.WarningExpirationDateIgnored, request);
            }

            if (request.LaneId == 0) throw new ArgumentNullException("laneId");
            await PinPadHelper.ThrowIfManualEntryNotAllowed(request.InokeManualEntry, this.laneContext);

            if (request.Configuration != null)
            {
                if (request.Configuration.CardReadRetries != null && request.Configuration.CardReadRetries > 0)
                {
                    this.laneContext.Config.Transaction.CardReadRetriesBacking = Convert.ToString(request.Configuration.CardReadRetries);
                }
            }

            // Built like the create request, with the account id and the manual-entry flag also
            // set in the initializer.
            var initializeDto = new CardPaymentAccountInitializeDto
            {
                RequestId = request.RequestId,
                Credentials =
                {
                    AcceptorId = this.laneContext.Config.Host.AcceptorId,
                    AccountId = this.laneContext.Config.Host.AccountId,
                    AccountToken = this.laneContext.Config.Host.AccountToken,
                    TerminalId = this.laneContext.Config.Host.TerminalId
                },
                Lane = this.laneContext,
                PaymentAccountId = request.PaymentAccountId,
                PaymentAccountReferenceNumber = request.PaymentAccountReferenceNumber,
                InvokeManualEntry = request.InokeManualEntry,
                Transaction = new TransactionRequestTransactionSection
                {
                    Address = ParseToAddressSection(request.Address)
                }
            };
            ParseHttpHeadersAndValidate(initializeDto.Application, initializeDto.Credentials);
            // An address that is null, or has any null property, is allowed through but logged,
            // because sending it replaces the stored address.
            if (CheckForNullAddressValues(initializeDto.Transaction.Address))
            {
                Log.Warn(ExceptionMessages.NullAddressOverridingExistingAddress, request);
            }

            this.paymentAccountPipeline.InitializePipeline(initializeDto);

            var pipelineDto = await this.paymentAccountPipeline.ExecuteAsync();

            if (pipelineDto != null)
            {
                // The result and merchant id are taken from the pipeline output's own lane and
                // credentials.
                apiResponse.UpdateResult(pipelineDto.Response, pipelineDto.Lane.Config?.Host);
                apiResponse.MerchantId = pipelineDto.Credentials.AcceptorId;
            }

        }

        private async Task UpdatePaymentAccountNoCardDataAsync(UpdatePaymentAccountCreditRequest apiRequest, UpdatePaymentAccountCreditResponse apiResponse)
        {
            // Month and year must come together: when exactly one is sent, an
            // ArgumentNullException names the missing one. Sending neither is allowed.
            if (apiRequest.ExpirationMonth != null && apiRequest.ExpirationYear == null)
            {
                throw new ArgumentNullException("expirationYear");
            }

            if (apiRequest.ExpirationMonth == null && apiRequest.ExpirationYear != null)
            {
                throw new ArgumentNullException("expirationMonth");
            }

            Log.Trace("Getting lane configuration", apiRequest);
            // Built directly from the lane id and master config, without going through
            // laneContextProvider.
            var lane = new LaneConfiguration(apiRequest.LaneId, this.masterConfig);

            Log.Trace(LogMessages.BuildingPipelineRequest, apiRequest);
            var pipelineRequest = apiRequest.ConvertTo<UpdatePaymentAccountNoCardDataRequestDto>(lane);
            if (CheckForNullAddressValues(pipelineRequest.Address)) { Log.Warn(ExceptionMessages.NullAddressOverridingExistingAddress, apiRequest); }

            // Only the credentials are taken from the headers on this path, with no application
            // info.
            ParseHttpHeaderCredentialsAndValidate(pipelineRequest);
            var pipelineResponse = await this.updatePaymentAccountNoCardDataProcess.ProcessRequestAsync(pipelineRequest);

            Log.Trace(LogMessages.PopulatingAPIResponse, apiRequest);
            apiResponse.PopulateWith(pipelineResponse);
            // Read from the pipeline request after the header credentials have been applied to it.
            apiResponse.MerchantId = pipelineRequest.AcceptorId;
        }

        public async Task<object> Delete(DeletePaymentAccountRequest apiRequest)
        {
            // Called before the logging context opens. Delete has no catch, so this and every
            // later exception escape to the caller.
            ValidateRequiredRequestFields(apiRequest);

            var apiResponse = new DeletePaymentAccountResponse(Request);

            using (new LoggingContext(apiRequest, apiResponse))
            {
                var delResult = this.ValidationProvider.Validate(apiRequest);

                if (!delResult.IsValid)
                {
                    // All validator messages are combined into one; messages "A" and "B" become
                    // "A,\nB".
                    throw new RequestValidationException(string.Join(",\n", delResult.Errors.Select(e => e.ErrorMessage)));
                }

                Log.Trace("Loading lane configuration", apiRequest);
                // Built from the master config alone; no lane id is used on this path.
                var lane = new LaneConfiguration(this.masterConfig);

                Log.Trace(LogMessages.BuildingPipelineRequest, apiRequest);
                var pipelineRequest = apiRequest.ConvertTo<DeletePaymentAccountRequestDto>(lane);

                // The delete message carries no terminal block, so no terminal id is asked for.
                ParseHttpHeaderCredentialsAndValidate(pipelineRequest, true);
                var pipelineResponse = await this.deletePaymentAccountProcess.ProcessRequestAsync(pipelineRequest);

                Log.Trace(LogMessages.PopulatingAPIResponse, apiRequest);
                apiResponse.PopulateWith(pipelineResponse);
                apiResponse.MerchantId = pipelineRequest.AcceptorId;
            }

            return apiResponse;
        }

        /// <summary>
        /// Inspects the address's public properties by reflection. It returns true when the address
        /// is null or any property reads null; non-nullable value-type properties never count as
        /// null.
        /// </summary>
        private bool CheckForNullAddressValues(AddressDto address)
        {
            return address == null || address?.GetType()?.GetProperties()?.Any(p => p?.GetValue(address) == null) == true;
        }

        /// <summary>
        /// Checks only for null. The message is the shared text followed by a fixed type name,
        /// whatever type of request is passed.
        /// </summary>
        private void ValidateRequiredRequestFields(ApiRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request", ExceptionMessages.NullRequestExceptionMessage + "CardAccountTokenRequest");
        }

    }
}
