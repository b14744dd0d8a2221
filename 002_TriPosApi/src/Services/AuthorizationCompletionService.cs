/*
 * Handles a POST that completes an earlier authorization by running it through an injected
 * pipeline for the resolved lane. Post resolves the lane and seeds the pipeline's credentials from
 * the lane's host settings. VerifyAndMapApiValuesToProcessProperties then fills defaults,
 * validates, and copies request fields into the initialize DTO, after which the pipeline is
 * initialized and executed. Header credentials replace the lane's only when all three headers are
 * present. The pipeline result becomes the API response, together with the lane's language, the
 * market code and the acceptor id. Exceptions are logged onto the response unless their type is
 * meant for the global handler, in which case they are rethrown.
 */
using System;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class AuthorizationCompletionService : TriPosService
    {
        #region DI
        private readonly IValidationProvider validator;
        private readonly ILaneContextProvider laneContextProvider;
        private readonly IPipeline<AuthorizationCompletionInitializeDto, AuthorizationCompletionPipelineDto> pipeline;
        public AuthorizationCompletionService(IValidationProvider validationProvider, ILaneContextProvider laneContextProvider,
            IPipeline<AuthorizationCompletionInitializeDto, AuthorizationCompletionPipelineDto> pipeline)
        {
            validator = validationProvider;
            this.laneContextProvider = laneContextProvider;
            this.pipeline = pipeline;
        }
        #endregion
        public async Task<AuthorizationCompletionResponse> Post(AuthorizationCompletionRequest request)
        {
            var response = new AuthorizationCompletionResponse(base.Request);

            using (new LoggingContext(request, response))
            {
                try
                {
                    // A null body fails here, so the catch below records it on the response
                    // instead of the code failing later on request fields.
                    if (request == null)
                    {
                        throw new ArgumentNullException(
                                    paramName: nameof(request),
                                    message: string.Format(
                                        format: ExceptionMessages.NullRequestExceptionMessage,
                                        arg0: $"CardAuthorization"));
                    }

                    var laneContext = await laneContextProvider.GetLane(request);

                    var pipelineInitDto = new AuthorizationCompletionInitializeDto();
                    // The lane's host credentials are set first as defaults; the mapping step may
                    // overwrite them with header values.
                    pipelineInitDto.Credentials.AcceptorId = laneContext.Config.Host.AcceptorId;
                    pipelineInitDto.Credentials.AccountId = laneContext.Config.Host.AccountId;
                    pipelineInitDto.Credentials.AccountToken = laneContext.Config.Host.AccountToken;
                    pipelineInitDto.Credentials.TerminalId = laneContext.Config.Host.TerminalId;
                    pipelineInitDto.Lane = laneContext;

                    // Mapping must run before InitializePipeline so the pipeline starts from the
                    // filled DTO.
                    VerifyAndMapApiValuesToProcessProperties(request, pipelineInitDto);
                    pipeline.InitializePipeline(pipelineInitDto);

                    var pipelineReponse = await pipeline.ExecuteAsync();
                    // The lane config used to build the response comes from the pipeline result,
                    // not from the lane resolved above, and must be present.
                    pipelineReponse.Lane.Config.ThrowIfArgIsNull("laneConfiguration");

                    pipelineReponse.Response.Language = laneContext.Config.Application.Language;

                    BuildApiResponseFromPipelineResponse(
                        response: response,
                        pipelineProcessResponse: pipelineReponse.Response,
                        laneConfig: pipelineReponse.Lane.Config);

                    // MerchantId is the acceptor id carried in the credentials the pipeline
                    // returns.
                    response.MarketCode = pipelineReponse.MarketCode.ParseToEnum<MarketCode>();
                    response.MerchantId = pipelineReponse.Credentials.AcceptorId;
                }
                catch (Exception e)
                {
                    // Exception types reserved for the global handler propagate unchanged. Every
                    // other exception is logged and attached to the response, which is still
                    // returned normally.
                    if (IsGlobalExceptionHandlerExceptionType(e))
                    {
                        throw;
                    }
                    else
                    {
                        Log.Error(LogMessages.PostError, e, request);
                        response.AddProcessorLog(e);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Fills request defaults and copies the request into the initialize DTO. It throws on an
        /// unusable market code and passes validation failures to HandleValidationFailure. Order
        /// matters: the market code default is filled before validation, and the two nullable flags
        /// are filled from the lane before their .Value reads further down.
        /// </summary>
        internal void VerifyAndMapApiValuesToProcessProperties(AuthorizationCompletionRequest request, AuthorizationCompletionInitializeDto initializeDto)
        {
            request.SetLodgingDefaults();
            RetrieveApplicationDataFromHeader(initializeDto.Application);

            // Worked case: the request has MarketCode Default and the lane's market code also
            // parses to Default, so an ArgumentException is thrown. If the lane value parses to a
            // non-default code, that code replaces the request's value.
            if (request.Configuration.MarketCode == MarketCode.Default)
            {
                request.Configuration.MarketCode = initializeDto.Lane.Config.Transaction.MarketCode.ParseToEnum<MarketCode>();

                if (request.Configuration.MarketCode == MarketCode.Default)
                {
                    throw new ArgumentException(message: "Market code must be a non default value", paramName: nameof(request.Configuration.MarketCode));
                }
            }

            // Validation sees the resolved market code, but not the duplicate-check and
            // partial-approval defaults, which are filled only after it.
            var securityValidationResult = validator.Validate(request);
            if (!securityValidationResult.IsValid)
            {
                HandleValidationFailure(securityValidationResult, request);
            }

            // Only a missing value takes the lane default; an explicit false from the caller is
            // kept.
            if (!request.Configuration.CheckForDuplicateTransactions.HasValue)
            {
                request.Configuration.CheckForDuplicateTransactions = initializeDto.Lane.Config.Transaction.CheckForDuplicateTransactions;
            }

            if (!request.Configuration.AllowPartialApprovals.HasValue)
            {
                request.Configuration.AllowPartialApprovals = initializeDto.Lane.Config.Transaction.AllowPartialApprovals;
            }

            initializeDto.PromptForSignature = request.Configuration.PromptForSignature.ParseToEnum<TransactionDataSignaturePromptOptionDto>();

            // This runs after Post has set the lane credentials, so a complete set of header
            // credentials takes precedence.
            RetrieveCredentialsFromHeader(initializeDto.Credentials);

            // Without an address, Transaction.Address is left as it was.
            if (request.Address != null)
            {
                initializeDto.Transaction.Address = new AddressDto
                {
                    BillingAddress1 = request.Address.BillingAddress1,
                    BillingAddress2 = request.Address.BillingAddress2,
                    BillingCity = request.Address.BillingCity,
                    BillingEmail = request.Address.BillingEmail,
                    BillingName = request.Address.BillingName,
                    BillingPhone = request.Address.BillingPhone,
                    BillingPostalCode = request.Address.BillingPostalCode,
                    BillingState = request.Address.BillingState,
                    ShippingAddress1 = request.Address.ShippingAddress1,
                    ShippingAddress2 = request.Address.ShippingAddress2,
                    ShippingCity = request.Address.ShippingCity,
                    ShippingEmail = request.Address.ShippingEmail,
                    ShippingName = request.Address.ShippingName,
                    ShippingPhone = request.Address.ShippingPhone,
                    ShippingPostalCode = request.Address.ShippingPostalCode,
                    ShippingState = request.Address.ShippingState
                };
            }

            // A missing CardHolderPresentCode stays null instead of being parsed.
            initializeDto.Transaction.CardHolderPresentCode = request.CardHolderPresentCode?.ParseToEnum<CardHolderPresentCodeDto>();
            initializeDto.Transaction.ReferenceNumber = request.ReferenceNumber;
            initializeDto.Transaction.SalesTaxAmount = request.SalesTaxAmount;
            initializeDto.Transaction.TipAmount = request.TipAmount;
            initializeDto.Transaction.TransactionAmount = request.TransactionAmount;
            initializeDto.Transaction.TransactionId = request.TransactionId;

            initializeDto.ClerkNumber = request.ClerkNumber;
            initializeDto.CommercialCardCustomerCode = request.CommercialCardCustomerCode;
            initializeDto.RecurringPaymentType = request.RecurringPaymentType;
            initializeDto.SubmissionType = request.SubmissionType;
            initializeDto.NetworkTransactionID = request.NetworkTransactionID;
            initializeDto.ConvenienceFeeAmount = request.ConvenienceFeeAmount;
            initializeDto.RequestId = request.RequestId;
            initializeDto.ShiftId = request.ShiftId;
            initializeDto.TicketNumber = request.TicketNumber;
            // These .Value reads depend on both flags having been filled from lane defaults
            // earlier in this method.
            initializeDto.AllowPartialApprovals = request.Configuration.AllowPartialApprovals.Value;
            initializeDto.CheckForDuplicateTransactions = request.Configuration.CheckForDuplicateTransactions.Value;

            initializeDto.MarketCode = request.Configuration.MarketCode.ParseToEnum<MarketCodeDto>();
            // Lodging is built only when the request supplies it; otherwise initializeDto.Lodging
            // keeps its existing value.
            if (request.Lodging != null)
            {
                initializeDto.Lodging = new LodgingDto();
                initializeDto.Lodging.PopulateUsing(request.Lodging);
            }
            initializeDto.AutoRental = request.AutoRental?.ToDto();

            // Header parsing runs last, after the application data and header credentials are
            // already in place.
            ParseHttpHeadersAndValidate(initializeDto.Application, initializeDto.Credentials);

            // A healthcare request with partial approvals disabled only produces a warning;
            // processing continues.
            if (RequestHasHealthcareParams(request) && !request.Configuration.AllowPartialApprovals.Value)
            {
                Log.Warn(
                    message: LogMessages.AllowPartialApprovalsFalseForHealthcareTransaction,
                    request: request);
            }
        }

        /// <summary>
        /// Copies the application id, name and version headers into the section exactly as read,
        /// with no check for absent values.
        /// </summary>
        private void RetrieveApplicationDataFromHeader(TriPos.Shared.Requests.ApplicationSection applicationSection)
        {
            applicationSection.ApplicationId = Request.Headers["tp-application-id"];
            applicationSection.ApplicationName = Request.Headers["tp-application-name"];
            applicationSection.ApplicationVersion = Request.Headers["tp-application-version"];
        }

        /// <summary>
        /// Reads the three credential headers and applies them to the section only as a complete
        /// set.
        /// </summary>
        private void RetrieveCredentialsFromHeader(TriPos.Shared.Requests.CredentialsSection credentials)
        {
            var acceptorId = Request.Headers["tp-express-acceptor-id"];
            var accountId = Request.Headers["tp-express-account-id"];
            var token = Request.Headers["tp-express-account-token"];

            // Override the lane's credentials only if all header credentials are available.
            if (string.IsNullOrWhiteSpace(accountId)
             || string.IsNullOrWhiteSpace(acceptorId)
             || string.IsNullOrWhiteSpace(token))
            {
                return;
            }

            credentials.AcceptorId = acceptorId;
            credentials.AccountId = accountId;
            credentials.AccountToken = token;
        }
    }
}
