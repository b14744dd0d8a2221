/*
 * Handles POST transaction query requests. Credentials from the host section of master
 * configuration replace whatever the caller sent. The transaction id and date range are then
 * checked, and the request is auto-mapped into a pipeline DTO and run through the injected query
 * process, whose result is copied into the API response. Exceptions of the types the base class
 * leaves to the global handler are rethrown; any other failure is logged and its text is returned
 * in the response Logs.
 */
using System;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Pipeline.Processes.Transactions.Processes;
using ServiceStack;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class TransactionQueryService : TriPosService
    {
        /// <summary>
        /// Pipeline step that performs the query once the request has been validated and mapped.
        /// </summary>
        private readonly IProcessRequest<TransactionQueryRequestDto, TransactionQueryResponseDto>
            transactionQueryProcess;

        private readonly MasterConfig masterConfig;
        /// <summary>
        /// Matches strings made of one or more digits only, so an id such as "12345" passes while
        /// "12A45" or "-1" fails.
        /// </summary>
        private readonly Regex alphaNumbericRegex = new Regex(@"^[0-9]+$");


        /// <summary>
        /// Both dependencies are required. The master config is read once here and reused for every
        /// request this instance handles.
        /// </summary>
        public TransactionQueryService(IProcessRequest<TransactionQueryRequestDto, TransactionQueryResponseDto> transactionQueryProcess, IConfigFactory configFactory)
        {
            transactionQueryProcess.ThrowIfArgIsNull("transactionQueryProcess");
            configFactory.ThrowIfArgIsNull("configFactory");

            this.transactionQueryProcess = transactionQueryProcess;
            this.masterConfig = configFactory.GetMasterConfig();
        }

        public async Task<object> Post(TransactionQueryRequest request)
        {
            var apiResponse = new TransactionQueryResponse(Request);

            using (new LoggingContext(request, apiResponse))
            {
                try
                {
                    // Runs first so that a missing credential fails before any request field is
                    // touched; its InvalidCredentialException is in the base class's rethrow list.
                    this.ValidateCredentialsFromMasterConfig();

                    // Caller-supplied credentials are always replaced by the configured host
                    // credentials, which the check above has confirmed are non-blank.
                    request.AcceptorId = this.masterConfig.Host.AcceptorId;
                    request.AccountId = this.masterConfig.Host.AccountId;
                    request.AccountToken = this.masterConfig.Host.AccountToken;

                    // Validation can rewrite TransactionId to null, so it must come before the
                    // copy into ParametersConfiguartion and the conversion to the DTO.
                    this.ValidateTransactionQueryRequest(request, apiResponse);
                    request.ParametersConfiguartion.PopulateWith(request);

                    var queryRequest = request.ConvertTo<TransactionQueryRequestDto>();

                    var queryResponse =
                        await this.transactionQueryProcess.ProcessRequestAsync(queryRequest);

                    apiResponse.PopulateWith(queryResponse);

                    // On success Logs is emptied, so it only has content when the catch below adds
                    // an exception's text.
                    apiResponse.Logs.Clear();
                }
                catch (Exception ex)
                {
                    // Validation and credential exceptions are in the base class's list, so they
                    // escape to the global handler instead of being returned in Logs.
                    if (this.IsGlobalExceptionHandlerExceptionType(ex)) throw;

                    Log.Error(LogMessages.PostError, ex, request);
                    apiResponse.Logs.Add(ex.ToString());
                }
            }

            return apiResponse;
        }

        private void ValidateCredentialsFromMasterConfig()
        {
            if (string.IsNullOrWhiteSpace(this.masterConfig.Host.AcceptorId) ||
                string.IsNullOrWhiteSpace(this.masterConfig.Host.AccountId) ||
                string.IsNullOrWhiteSpace(this.masterConfig.Host.AccountToken))
            {
                throw new InvalidCredentialException("The credentials are invalid. Please make sure you have an AcceptorId, AccountId and AccountToken defined in your config file.");
            }
        }
        /// <summary>
        /// Changes only TransactionId on the request; every broken rule throws
        /// RequestValidationException.
        /// </summary>
        private void ValidateTransactionQueryRequest(TransactionQueryRequest request, ApiResponse response)
        {
            // A blank or whitespace-only id is normalized to null rather than rejected.
            if (string.IsNullOrEmpty(request.TransactionId) || string.IsNullOrWhiteSpace(request.TransactionId))
            {
                request.TransactionId = null;
            }
            else
            {
                if(alphaNumbericRegex.IsMatch(request.TransactionId) == false)
                    throw new RequestValidationException("Transaction Id should contain only numeric value");
            }

            // The date checks run only when at least one bound is given, and then both bounds are
            // required; if neither is given, all of them are skipped.
            if (request.TransactionDateTimeBegin != null ||
                request.TransactionDateTimeEnd != null)
            {
                if (string.IsNullOrEmpty(request.TransactionDateTimeBegin) || string.IsNullOrWhiteSpace(request.TransactionDateTimeBegin ))
                {
                    throw new RequestValidationException("Transaction Begin Datetime value is missing or it is in invalid format");
                }

                if (string.IsNullOrEmpty(request.TransactionDateTimeEnd) || string.IsNullOrWhiteSpace(request.TransactionDateTimeEnd))
                {
                    throw new RequestValidationException("Transaction End Datetime value is missing or it is in invalid format");
                }

                DateTime transactionDateTimeBegin;
                // DateTime.TryParse follows the current culture, so formats other than the one
                // named in the message can also be accepted.
                if (!DateTime.TryParse(request.TransactionDateTimeBegin, out transactionDateTimeBegin))
                {
                    throw new RequestValidationException("Invalid TransactionDateTimeBegin date time. Should be defined in YYYY-MM-DD HH:MM:SS format.");
                }

                DateTime transactionDateTimeEnd;
                if (!DateTime.TryParse(request.TransactionDateTimeEnd, out transactionDateTimeEnd))
                {
                    throw new RequestValidationException("Invalid TransactionDateTimeEnd date time. Should be defined in YYYY-MM-DD HH:MM:SS format.");
                }
                // Equal bounds are rejected too, so the range must have a positive length.
                if (transactionDateTimeBegin > transactionDateTimeEnd || transactionDateTimeBegin == transactionDateTimeEnd)
                {
                    throw new RequestValidationException("TransactionDateTimeBegin cannot be greater than or equal to TransactionDateTimeEnd date time.");
                }

                TimeSpan differenceInDaysTime = transactionDateTimeEnd - transactionDateTimeBegin;

                var differenceInDays = differenceInDaysTime.TotalDays;
                // TotalDays is fractional, so a span of exactly 7 days passes while 7 days and one
                // second gives just over 7 and throws.
                if (differenceInDays > 7)
                {
                    throw new RequestValidationException("Transaction Datetime range should be no longer than a week");
                }
            }
        }
    }
}
