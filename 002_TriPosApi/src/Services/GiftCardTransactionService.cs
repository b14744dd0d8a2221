/*
 * Runs a gift card transaction request through a pipeline process and turns the outcome into an
 * API response. Subclasses supply the concrete process for a lane and an empty response object,
 * and call the protected Post with their request. Post checks the request, resolves the lane
 * context, copies request fields and configuration onto the process, runs it, and copies the
 * result back. Validation and credential exceptions propagate to the caller. Any other failure is
 * logged and recorded on the response, which is still returned.
 */
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public abstract class GiftCardTransactionService : TriPosService
    {
        protected readonly IMapToProcessDataStructures mapToProcessDataStructures;
        protected readonly ILaneContextProvider laneContextProvider;
        protected readonly IHost host;
        protected readonly HostConnectionStatus hostConnectionStatus;
        private readonly IValidationProvider validator;

        protected GiftCardTransactionService(IMapToProcessDataStructures mapToProcessDataStructures, ILaneContextProvider laneContextProvider,
            IHost host, HostConnectionStatus hostConnectionStatus, IValidationProvider validationProvider)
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
        /// Called once per Post with the resolved lane context; Post disposes the returned process
        /// when it has finished with it.
        /// </summary>
        public abstract GiftCardTransactionProcess CreateProcess(ILaneContext laneContext);

        public abstract GiftTransactionResponse CreateResponse();

        protected async Task<object> Post(GiftTransactionRequest request)
        {
            // The response is created first, before any check, so the logging context and the
            // catch block always have an object to fill, even when request is null.
            var response = CreateResponse();

            using (new LoggingContext(request, response))
            {
                try
                {
                    if (request == null)
                    {
                        // Thrown inside the try, so it reaches the general catch and comes back as
                        // an error on the response rather than as a thrown exception.
                        throw new ArgumentNullException(nameof(request), ExceptionMessages.NullRequestExceptionMessage.FormatWith(GetType().Name));
                    }

                    if (request.LaneId == 0)
                    {
                        throw new InvalidRequestException("Invalid lane ID.");
                    }

                    var validationResult = validator.Validate(request);
                    // A null validation result counts as valid; only a result that is present and
                    // not valid is handed to HandleValidationFailure.
                    if (validationResult != null && !validationResult.IsValid)
                    {
                        HandleValidationFailure(validationResult, request);
                    }

                    var laneContext = await this.laneContextProvider.GetLane(request).ConfigureAwait(false);
                    
                    if (!string.IsNullOrEmpty(request.IsCscSupported))
                    {
                        // Any non-empty value that bool.TryParse rejects, such as "yes", fails the
                        // request, while "true" or "FALSE" pass. The original string, not the
                        // parsed value, is what gets stored below.
                        if (!bool.TryParse(request.IsCscSupported, out bool value))
                        {
                            throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                        }
                        // This writes into this request's own copy of the transaction settings, so the
                        // shared configuration keeps its value.
                        laneContext.Config.Transaction = laneContext.Config.Transaction.CloneShallow();
                        laneContext.Config.Transaction.IsCscSupportedBacking = request.IsCscSupported;
                    }

                    using (var process = CreateProcess(laneContext))
                    {
                        // The request's code is matched to the DTO enum by its text, ignoring
                        // case; when no member matches, the process keeps whatever code it already
                        // had.
                        if (Enum.TryParse(request.CardHolderPresentCode.ToString(), true,
                            out CardHolderPresentCodeDto cardHolderPresentCode))
                        {
                            process.Transaction.CardHolderPresentCode = cardHolderPresentCode;
                        }

                        // Receives the process's Application and Credentials objects;
                        // Credentials.AcceptorId is later returned as MerchantId.
                        ParseHttpHeadersAndValidate(process.Application, process.Credentials);

                        process.ClerkNumber = request.ClerkNumber;
                        process.Transaction.ReferenceNumber = request.ReferenceNumber;

                        if (request.Configuration == null)
                        {
                            // Defaulting here means RequestConfigToPipeline always gets a
                            // configuration object to map into the lane config and transaction
                            // data.
                            request.Configuration = new RequestConfiguration();
                        }

                        mapToProcessDataStructures.RequestConfigToPipeline(request.Configuration, process.LaneContext.Config, process.TransactionData);

                        process.ShiftId = request.ShiftId;
                        process.TicketNumber = request.TicketNumber;
                        process.Transaction.TransactionAmount = request.TransactionAmount;
                        process.TransactionData.StoreCard = new StoreCardDto().PopulateUsing(request.StoreCard);
                        process.InvokeManualEntry = request.InokeManualEntry;
                        // Only balance transfer requests carry the three alternate card numbers. A
                        // gift card record is created on the transaction data if the process did
                        // not already have one.
                        if (request is BalanceTransferGiftRequest _request)
                        {
                            if (process.TransactionData.GiftCard == null)
                            {
                                process.TransactionData.GiftCard = new GiftCardDto();
                            }
                            process.TransactionData.GiftCard.AlternateCardNumber1 = _request.AlternateCardNumber1;
                            process.TransactionData.GiftCard.AlternateCardNumber2 = _request.AlternateCardNumber2;
                            process.TransactionData.GiftCard.AlternateCardNumber3 = _request.AlternateCardNumber3;
                        }
                        process.Transaction.GiftCardProgram = request.GiftCardProgram;
                        process.Transaction.GiftProgramType = request.GiftProgramType;

                        // The result is cast with as, so a result of any other type leaves the
                        // response with no result and no error added.
                        var transactionProcessResult = await process.ProcessAsync().ConfigureAwait(false) as TransactionProcessResponse;

                        if (transactionProcessResult != null)
                        {
                            // Host settings are passed as null when the lane context has no
                            // config.
                            response.UpdateResult(transactionProcessResult, process.LaneContext.Config?.Host);
                            response.MerchantId = process.Credentials.AcceptorId;
                            response.Processor.RawRequest = transactionProcessResult.Processor.RawRequest;
                        }
                    }
                }
                catch (RequestValidationException)
                {
                    // Validation and credential failures are rethrown unchanged, so they leave the
                    // service as exceptions instead of being folded into the response.
                    throw;
                }
                catch (InvalidCredentialException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.PostError, ex, request);
                    // When Processor is null the message is not added to its logs, but AddError
                    // still records the exception.
                    response.Processor?.Logs.Add(ex.Message);
                    response.AddError(ex);
                }
            }

            return response;
        }
    }
}
