/*
 * Handles an EBT voucher POST by turning the HTTP request into a pipeline DTO, running the EBT
 * voucher pipeline and copying its result into the response. The lane found for the request
 * supplies the host credentials, the fallback configuration values and the market code. The
 * request is checked in two places, first through the HTTP headers and then through the validation
 * provider. The pipeline must be initialized with the DTO before it is executed. Validation
 * exceptions and exceptions meant for the global handler are rethrown, while any other failure is
 * logged and recorded on the response, which is still returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Shared.Extensions;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Api.Exceptions;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Api.Validators;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class EbtVoucherService : TriPosService
    {
        private readonly IValidationProvider validationProvider;
        private readonly ILaneContextProvider laneContextProvider;
        /// <summary>
        /// Holds state between calls: each request's DTO is handed over through InitializePipeline,
        /// and only then does ExecuteAsync run on that DTO.
        /// </summary>
        private readonly IPipeline<EbtVoucherInitializeDto, EbtVoucherPipelineDto> ebtVoucherPipeline;

        public EbtVoucherService(IValidationProvider validationProvider, ILaneContextProvider laneContextProvider, IPipeline<EbtVoucherInitializeDto, EbtVoucherPipelineDto> ebtVoucherPipeline)
        {
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            this.validationProvider = validationProvider;
            this.laneContextProvider = laneContextProvider;
            this.ebtVoucherPipeline = ebtVoucherPipeline;
        }

        /// <summary>
        /// Accepts Post data for EBT Voucher transactions and processes the request.
        /// </summary>
        /// <param name="request">Post data to be processed</param>
        /// <returns>Response from transaction</returns>
        public async Task<object> Post(EbtVoucherRequest request)
        {
            // The response is built from the current HTTP request before the try block, so it
            // already exists when a caught failure is written into it.
            var response = new EbtVoucherResponse(Request);
            using (new LoggingContext(request, response))
            {
                try
                {
                    // A null request stops here, before any lane lookup, and is handled by
                    // whichever catch matches the exception type it raises.
                    request.ThrowIfArgIsNull(nameof(request), string.Format(ExceptionMessages.NullRequestExceptionMessage, nameof(EbtVoucherRequest)));

                    var lane = await laneContextProvider.GetLane(request);
                    // Credentials uses a nested object initializer, so it sets properties on the
                    // Credentials object the DTO already holds rather than replacing that object.
                    var pipelineRequestDto = new EbtVoucherInitializeDto
                    {
                        Credentials =
                        {
                            AcceptorId = lane.Config.Host.AcceptorId,
                            AccountId = lane.Config.Host.AccountId,
                            AccountToken = lane.Config.Host.AccountToken,
                            TerminalId = lane.Config.Host.TerminalId
                        },
                        Lane = lane
                    };
                    // The header check runs after the lane credentials have been filled in, so it
                    // works on the same Credentials object that already holds the lane values.
                    ParseHttpHeadersAndValidate(pipelineRequestDto.Application, pipelineRequestDto.Credentials);
                    var results = validationProvider.Validate(request);
                    if (!results.IsValid)
                    {
                        // Messages are joined with commas, so two failures "A" and "B" become
                        // "A,B". The first catch below rethrows this exception, so it is never
                        // turned into a response error.
                        throw new RequestValidationException(string.Join(",", results.Errors.Select(e => e.ErrorMessage)));
                    }
                         
                    // A missing configuration is replaced with an empty one, so the reads and lane
                    // fallbacks below never dereference null.
                    if (request.Configuration == null)
                        request.Configuration = new EbtVoucherRequestConfiguration();
                    
                    // The request value wins when it is set. A null value falls back to the lane,
                    // so a request with null and a lane with true gives true.
                    pipelineRequestDto.CheckForDuplicateTransactions = request.Configuration.CheckForDuplicateTransactions ?? lane.Config.Transaction.CheckForDuplicateTransactions;
                    request.Configuration.OverwriteRequestConfigWithLaneConfigIfNull(pipelineRequestDto.Lane.Config);

                    // A Default market code is resolved from the lane's transaction market code
                    // string. If that still parses to Default, the ArgumentException thrown below
                    // lands in the general catch and becomes a response error, unless it is a type
                    // the global handler takes.
                    if (request.Configuration.MarketCode == MarketCode.Default)
                    {
                        request.Configuration.MarketCode = pipelineRequestDto.Lane.Config.Transaction.MarketCode
                            .ParseToEnum<MarketCode>();

                        if (request.Configuration.MarketCode == MarketCode.Default)
                        {
                            throw new ArgumentException("Market code must be a non default value", nameof(request.Configuration.MarketCode));
                        }
                    }

                    pipelineRequestDto.VoucherNumber = request.VoucherNumber;
                    pipelineRequestDto.Transaction.ApprovalNumber = request.ApprovalNumber;
                    pipelineRequestDto.Transaction.CardHolderPresentCode = (CardHolderPresentCodeDto?)request.CardHolderPresentCode;
                    pipelineRequestDto.Transaction.ReferenceNumber = request.ReferenceNumber;
                    pipelineRequestDto.Transaction.TransactionAmount = request.TransactionAmount;
                    pipelineRequestDto.ClerkNumber = request.ClerkNumber;
                    pipelineRequestDto.RequestId = request.RequestId;
                    pipelineRequestDto.TicketNumber = request.TicketNumber;
                    pipelineRequestDto.MarketCode = request.Configuration.MarketCode.ParseToEnum<MarketCodeDto>();
                    // A null or empty value leaves the lane setting alone. Any other value must
                    // parse with bool.TryParse, which accepts "true" or "false" in any letter
                    // case, so "yes" is rejected as a validation error.
                    if (!string.IsNullOrEmpty(request.IsCscSupported))
                    {
                        if (!bool.TryParse(request.IsCscSupported, out var cscSupport))
                        {
                            throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                        }

                        // The raw request string goes into this request's own copy of the
                        // transaction settings, so the shared configuration keeps its value.
                        lane.Config.Transaction = lane.Config.Transaction.CloneShallow();
                        lane.Config.Transaction.IsCscSupportedBacking = request.IsCscSupported;
                    }
                    
                    // Must run before ExecuteAsync, because the pipeline gets this request's data
                    // only through this call.
                    ebtVoucherPipeline.InitializePipeline(pipelineRequestDto);

                    var pipelineResponse = await ebtVoucherPipeline.ExecuteAsync();

                    // The merchant and terminal IDs come from the DTO credentials as they stand
                    // after the header check, not from the raw lane configuration.
                    response.MerchantId = pipelineRequestDto.Credentials.AcceptorId;
                    response.TerminalId = pipelineRequestDto.Credentials.TerminalId;
                    response.UpdateResult(pipelineResponse.Response, pipelineRequestDto.Lane.Config.Host);
                }
                catch (RequestValidationException)
                {
                    // The exception is rethrown unchanged, so validation failures never reach the
                    // logging and response-error handling below.
                    throw;
                }
                catch (Exception ex)
                {
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                        throw;
                    
                    // Any other failure is logged and attached to the response as both a processor
                    // log and an error, and the response is returned normally.
                    Log.Error(LogMessages.PostError, ex, request);
                    response.AddProcessorLog(ex);
                    response.AddError(ex);
                }
            }
            return response;
        }
    }
}
