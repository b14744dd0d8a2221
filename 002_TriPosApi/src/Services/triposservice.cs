/*
 * Base service for the API services, carrying the logging, request, offline-flag and validation
 * filters as attributes. Its helpers let derived services take credentials from the tp-express
 * headers in preference to the request body, and turn validation results into typed exceptions.
 * They also decide which exceptions belong to the global handler, check lane requests, and copy
 * pipeline transaction results into card responses. The header helpers read Request, so they only
 * touch headers when a request context exists, but credential validation runs either way.
 */
using System;
using System.Linq;
using System.Security.Authentication;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Settings.Models;
using ServiceStack;
using ServiceStack.FluentValidation.Results;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Requests;
using TriPos.Shared.Services;

namespace TriPos.Api.Services
{
    [LogResponseFilter]
    [LogRequestFilter]
    [ApiRequestFilter]
    [SetOfflineFlagFilter]
    [ValidateRequests]
    public class TriPosService : Service
    {
        protected IPreReadQuickChipDataService DataService;

        /// <summary>
        /// Parses the API address into the proper format.
        /// </summary>
        /// <param name="request">The API request.</param>
        /// <returns></returns>
        protected internal AddressDto ParseToAddressSection(IAddress request)
        {
            // A null address gives an empty AddressDto rather than null, so callers can use the
            // result without a null check.
            return request == null ? new AddressDto() : new AddressDto().PopulateUsing(request);
        }

        /// <summary>
        /// Parses header values from the API request and populates the ApplicationSection and sets credentials.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="credentials"></param>
        internal void ParseHttpHeadersAndValidate(ApplicationSection application, CredentialsSection credentials)
        {
            // Without a request context the sections are left as passed in, but the credentials
            // are still validated.
            if (Request != null)
            {
                //populate ApplicationSection
                application.ApplicationId = Request.Headers["tp-application-id"];
                application.ApplicationName = Request.Headers["tp-application-name"];
                application.ApplicationVersion = Request.Headers["tp-application-version"];
                ParseHttpHeaderCredentials(credentials);
            }

            credentials.Validate();
        }

        /// <summary>
        /// Parse For Headers and Then Validate If they are Valid
        /// </summary>
        internal void ParseHttpHeaderCredentialsAndValidate(RequestBaseDto request, bool ignoreTerminalIdValidation = false)
        {
            // Seeds the credentials from the request DTO, so header values override them when
            // present and the body values stay in place when the headers are absent.
            var credentials = new CredentialsSection
            {
                AcceptorId = request.AcceptorId,
                AccountId = request.AccountId,
                AccountToken = request.AccountToken,
                TerminalId = request.TerminalId
            };

            if (Request != null)
            {
                ParseHttpHeaderCredentials(credentials);
                // Copies the possibly overridden credentials back into the DTO so that later
                // pipeline steps use them.
                request.PopulateUsing(credentials);
            }

            // Runs even without a request context, so credentials taken only from the body are
            // still checked.
            credentials.Validate(ignoreTerminalIdValidation);
        }

        public TriPosService() {}

        /// <summary>
        /// Parses For Valid Headers And Sets Them
        /// </summary>
        private void ParseHttpHeaderCredentials(CredentialsSection credentials)
        {
            // All three headers must be non-blank to take effect. If any one is missing, the
            // credentials are left entirely unchanged, so header and body values are never mixed;
            // TerminalId is never set from headers.
            var tpExpressAcceptorId = Request.Headers["tp-express-acceptor-id"];
            var tpExpressAccountId = Request.Headers["tp-express-account-id"];
            var tpExpressAccountToken = Request.Headers["tp-express-account-token"];

            if (string.IsNullOrWhiteSpace(tpExpressAccountId) ||
                string.IsNullOrWhiteSpace(tpExpressAcceptorId) ||
                string.IsNullOrWhiteSpace(tpExpressAccountToken))
            {
                return;
            }

            credentials.AcceptorId = tpExpressAcceptorId;
            credentials.AccountId = tpExpressAccountId;
            credentials.AccountToken = tpExpressAccountToken;
        }

        /// <summary>
        /// Always throws. A healthcare request is mapped to a specific exception type by its first
        /// error message only, and it needs at least one error since Errors[0] is read. Other
        /// requests, and unmatched messages, get one RequestValidationException whose message joins
        /// all errors with commas, so errors "A" and "B" give "A,B".
        /// </summary>
        protected void HandleValidationFailure(ValidationResult validationResult, ApiRequest request)
        {
            var healthCareRequest = request as IHealthcareRequest;
            if (healthCareRequest != null)
            {
                var message = validationResult.Errors[0].ErrorMessage;
                if (message == ExceptionMessages.LaneIdRequired)
                {
                    throw new RequestArgumentNullException(message);
                }

                if (message == ExceptionMessages.HealthcareNotSupported)
                {
                    throw new HealthcareDisabledException(message);
                }

                if (message == ExceptionMessages.HealthcareFieldsCountExceedException)
                {
                    throw new HealthcareFieldsCountExceedException(message);
                }

                if (message == ExceptionMessages.NegativeValueException)
                {
                    throw new NegativeValueException(message);
                }

                if (message == ExceptionMessages.HealthcareFieldsSumExceedTotalException)
                {
                    throw new HealthcareFieldsSumExceedTotalException(message);
                }

                throw new RequestValidationException(string.Join(",",validationResult.Errors.Select(e => e.ErrorMessage)));

            }

            throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
        }

        /// <summary>
        /// Determines whether or not the exception that occurs can be handled by global exception handler
        /// instead of handling it in service.
        /// </summary>
        /// <param name="ex"> The exception that occurs in the service.</param>
        /// <returns>If global exception handler handles the excepption, returns true otherwise return false.</returns>
        protected bool IsGlobalExceptionHandlerExceptionType(Exception ex)
        {
            // Uses is checks, so subclasses of the listed types match as well. Services such as
            // TransactionQueryService rethrow these instead of returning them in the response.
            return ex is RequestArgumentNullException
                || ex is UnableToPullRecordFromDatabaseException
                || ex is InstanceDataMessageDeserializationException
                || ex is StoredMessageContentIsBlankException
                || ex is StoredMessageNotFoundException
                || ex is UnableToPersistTransactionException
                || ex is UnsupportedPaymentTypeException
                || ex is HealthcareFieldsCountExceedException
                || ex is NegativeValueException
                || ex is HealthcareFieldsSumExceedTotalException
                || ex is CardNotSupportedException
                || ex is HealthcareDisabledException
                || ex is RequestValidationException
                || ex is InvalidCredentialException
                || ex is PaymetricTokenCreateException
                || ex is TokenCreateException
                || ex is InvalidPromptTypeException
                || ex is CardholderException
                || ex is StoredTransactionsExceedLimitException
                || ex is RequestAndStoredTransactionTypeMismatchException
                || ex is MethodNotAllowedException;
        }

        /// <summary>
        /// A LaneId of 0 is treated as unset and rejected with a message that names the accepted
        /// content types.
        /// </summary>
        protected void VerifyRequestAndLaneIdAreNotNull(ServiceModels.LaneRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request),string.Format(ExceptionMessages.NullRequestExceptionMessage,nameof(request)));
            }

            if (request.LaneId == 0)
            {
                throw new InvalidRequestException(string.Format("Invalid lane ID. LaneId = '{0}'. Make sure to set a laneId with each SaleRequest. A content type header is also required. Valid content types are {1} and {2}.", 
                                                     request.LaneId, "application/xml", "application/json"));
            }
        }

        /// <summary>
        /// Populates the api response from the pipleline response.
        /// </summary>
        /// <param name="response">The api response</param>
        /// <param name="pipelineProcessResponse">The pipeline response</param>
        /// <param name="laneConfig">The lane configuration.</param>
        protected void BuildApiResponseFromPipelineResponse(BaseCardResponse response, ProcessResponse pipelineProcessResponse, LaneConfiguration laneConfig)
        {
            // Only transaction process responses update the card response; any other response type
            // leaves it unchanged.
            var paymentProcessResponse = pipelineProcessResponse as TransactionProcessResponse;

            if (paymentProcessResponse != null)
            {
                // The country code is set before UpdateResult so that the result copied into the
                // response carries the lane's country.
                paymentProcessResponse.CountryCode = laneConfig.Application.CountryCode;
                response.UpdateResult(paymentProcessResponse, laneConfig.Host);
            }
        }

        /// <summary>
        /// True only for a healthcare request whose Healthcare block has a Total that is set and
        /// non-zero; a Total of 0 counts as no healthcare data.
        /// </summary>
        protected bool RequestHasHealthcareParams(ApiRequest request)
        {
            var healthcareRequest = request as IHealthcareRequest;

            return healthcareRequest?.Healthcare != null &&
                   healthcareRequest.Healthcare.Total != null &&
                   healthcareRequest.Healthcare.Total != 0;
        }
    }
}
