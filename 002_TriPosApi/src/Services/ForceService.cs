/*
 * Handles a force credit request. Post wraps the work in a logging context and runs
 * ProcessForceAsync. Exceptions that the global handler takes are rethrown, after stored quick
 * chip data is cleared if the request asked for quick chip; all other exceptions become errors on
 * the response. ProcessForceAsync loads the lane context, applies per-request overrides to its
 * configuration and checks the quick chip pre-read state. It then builds a CardForceInitializeDto,
 * which VerifyAndMapApiValuesToProcessProperties validates and fills before the card force
 * pipeline runs. The lane context is shared by all these steps and is changed in place, and the
 * pipeline result is copied onto the response.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Utilities;
using TriPos.Api.Validators;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using TriPos.Shared.Services;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class ForceService : TriPosService
    {
        #region Dependencies

        private readonly MasterConfig masterConfig;
        private readonly IValidationProvider validationProvider;
        private readonly ILaneContextProvider laneContextProvider;
        /// <summary>
        /// Each request calls InitializePipeline with a fresh CardForceInitializeDto and then
        /// ExecuteAsync, in that order.
        /// </summary>
        private readonly IPipeline<CardForceInitializeDto, CardForcePipelineDto> cardForcePipeline;

        #endregion Dependencies

        public ForceService(MasterConfig masterConfig, IValidationProvider validationProvider, 
            ILaneContextProvider laneContextProvider,
            IPipeline<CardForceInitializeDto, CardForcePipelineDto> cardForcePipeline, IPreReadQuickChipDataService dataService)
        {
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            this.masterConfig = masterConfig;
            this.validationProvider = validationProvider;
            this.laneContextProvider = laneContextProvider;
            this.cardForcePipeline = cardForcePipeline;
            // DataService is passed to each QuickChipPreReadLogic call that stores or clears
            // persisted pre-read data for the lane.
            DataService = dataService;
        }

        /// <summary>
        /// Force a Credit Transaction to use a Credit Card on Processor
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Last Resort SOAP Exception")]
        public async Task<CreditCardForceResponse> Post(ForceCreditRequest request)
        {
            // The response is created before the try block so the catch block can add errors to it
            // and it can be returned after a handled failure.
            var response = new CreditCardForceResponse(Request);
            using (new LoggingContext(request, response))
            {
                try
                {
                    // A null request throws inside the try block, so it goes through the same
                    // catch handling as failures during processing.
                    request.ThrowIfArgIsNull(nameof(request), string.Format(ExceptionMessages.NullRequestExceptionMessage, nameof(ForceCreditRequest)));
                    await ProcessForceAsync(request, response);
                }
                catch (Exception ex)
                {
                    // Exceptions of the global handler's types are rethrown with "throw;", which
                    // keeps their stack trace; any other exception is logged and reported as an
                    // error on a normal response.
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        // Need to clear quick chip stored message before exception handler is called incase
                        // exception is thrown
                        var laneContext = await laneContextProvider.GetLane(request);
                        // QuickChipData null gives true, non-null but empty gives false, and
                        // non-null with data gives true.
                        var hasQuickChipPreReadMessage = laneContext.QuickChipData == null ? true : laneContext.QuickChipData.IsQuickChipDataEmpty() ? false : true;
                        if (request.QuickChip)
                        {
                            await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(this.DataService, laneContext, request, hasQuickChipPreReadMessage, true).ConfigureAwait(false);
                        }
                        throw;
                    }
                    // Handled failures still return the response object, now carrying the
                    // processor log and the error.
                    Log.Error(LogMessages.PostError, ex, request);
                    response.AddProcessorLog(ex);
                    response.AddError(ex, "", "");
                }
            }
            return response;
        }

        private async Task<CreditCardForceResponse> ProcessForceAsync(ForceCreditRequest request, CreditCardForceResponse response)
        {
            response.ThrowIfArgIsNull(nameof(response));
            // The configuration is defaulted here so the reads of request.Configuration below
            // never run against null.
            if (request.Configuration == null)
            {
                request.Configuration = new ForceCreditRequestConfiguration();
            }
            var laneContext = await laneContextProvider.GetLane(request);
            // A store-level setting wins when it is set: store null with application true gives
            // true, while store false gives false whatever the application value is.
            bool quickChip = laneContext.StoreConfiguration.QuickChipEnabled ?? laneContext.Config.Application.QuickChip;
            if (!string.IsNullOrEmpty(request.Configuration.IsManualEntryAllowed))
            {
                // This override is written directly into the lane's PinPad configuration, and
                // later code reading the lane config sees it.
                laneContext.Config.PinPad.IsManualEntryAllowedBacking = request.Configuration.IsManualEntryAllowed;
            }

            // Only a positive retry count is applied: 3 is stored as "3", while null or 0 leaves
            // the lane value as it was.
            if (request.Configuration.CardReadRetries.HasValue && request.Configuration.CardReadRetries > 0)
            {
                laneContext.Config.Transaction.CardReadRetriesBacking = Convert.ToString(request.Configuration.CardReadRetries);
            }
            string quickChipMessage;
            // This call may add errors to the response and set quickChipMessage; the transaction
            // is checked as a VoiceAuth quick chip type.
            QuickChipPreReadLogic.ValidateQuickChipPreReadState(quickChip, request.PreRead, request.QuickChip, out quickChipMessage, laneContext, response, "force credit", QuickChipTransactionType.VoiceAuth, request.PreReadId);
            // On a failed pre-read state check, any message is copied to the response, persisted
            // quick chip data is cleared and the pipeline is never run.
            if (response != null && response.HasErrors)
            {
                if (!string.IsNullOrEmpty(quickChipMessage))
                {
                    response.QuickChipMessage = quickChipMessage;
                }
                await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(this.DataService, laneContext, request).ConfigureAwait(false);
                return response;
            }

            if (!string.IsNullOrEmpty(request.IsCscSupported))
            {

                bool isCscSupportedParseValue;
                // bool.TryParse accepts "true" or "false" in any letter case; values such as "1"
                // or "yes" fail and end the request with a validation exception.
                bool result = bool.TryParse(request.IsCscSupported, out isCscSupportedParseValue);

                if (result == false)
                {
                    throw new TriPos.Api.Exceptions.RequestValidationException(TriPos.Shared.Resources.ExceptionMessages.InvalidValueIsCscSupported);
                }
                // The Transaction config is shallow-cloned first, so the CSC flag is set on the
                // copy that this lane context now holds.
                laneContext.Config.Transaction = laneContext.Config.Transaction.CloneShallow();
                laneContext.Config.Transaction.IsCscSupportedBacking = request.IsCscSupported;
            }

            // Host credentials come from the lane configuration, and Lane carries the same context
            // object into the pipeline.
            var initializeDto = new CardForceInitializeDto { Credentials = { AcceptorId = laneContext.Config.Host.AcceptorId, AccountId = laneContext.Config.Host.AccountId, AccountToken = laneContext.Config.Host.AccountToken, TerminalId = laneContext.Config.Host.TerminalId }, Lane = laneContext, };

            // Seeds the DTO from stored quick chip data; the provisional amount string is
            // converted with 0.0 passed to ToDecimal as its default.
            QuickChipPreReadLogic.InitializePipelineFromQuickChipPreReadData(quickChip, request.PreRead, request.QuickChip, request.Configuration.ProvisionalAmount.ToDecimal(0.0M), 0.0M, initializeDto, initializeDto.Lane.QuickChipData);
            // Validation and mapping must finish before InitializePipeline; a validation failure
            // throws here, so the pipeline is neither initialized nor run.
            VerifyAndMapApiValuesToProcessProperties(request, initializeDto);
            cardForcePipeline.InitializePipeline(initializeDto);
            CardForcePipelineDto cardForcePipelineResult = await cardForcePipeline.ExecuteAsync();


            // For a pre-read, the provisional amount sent back is amount plus tip, e.g. 20.00 +
            // 3.00 = 23.00, and the response receives the lane's new pre-read id.
            if (quickChip && laneContext.QuickChipData.PreRead)
            {
                cardForcePipelineResult.ProvisionalAmount = initializeDto.ProvisionalAmount + initializeDto.TipAmount;
                cardForcePipelineResult.CheckForPreReadId = initializeDto.CheckForPreReadId;
                await QuickChipPreReadLogic.SetDefaultPreReadResponsesAsync(this.DataService, request, response, cardForcePipelineResult, QuickChipTransactionType.VoiceAuth).ConfigureAwait(false);
                response.PreReadId = laneContext.QuickChipData.NewPreReadID;
            }
            else
            {
                // Outside the pre-read path the provisional amount is reported as zero.
                cardForcePipelineResult.ProvisionalAmount = 0.0M;
            }


            if (response != null)
            {
                // MerchantId is filled from the AcceptorId credential.
                response.MerchantId = initializeDto.Credentials.AcceptorId;
                response.TerminalId = initializeDto.Credentials.TerminalId;
                cardForcePipelineResult.Response.CountryCode = laneContext.Config.Application.CountryCode;
                // Language comes from the card data when the pipeline read a card, and otherwise
                // from the lane's application default.
                cardForcePipelineResult.Response.Language = cardForcePipelineResult.CardData != null ? cardForcePipelineResult.CardData.Language : laneContext.Config.Application.Language;
                response.UpdateResult(cardForcePipelineResult.Response, initializeDto.Lane.Config.Host);
                // When the lane does not wait for card removal, the card-inserted check is awaited
                // and its result is discarded.
                if (!laneContext.PinPad.WaitForCardToBeRemoved)
                {
                    await laneContext.PinPad.IsCardInsertedAsync().ConfigureAwait(false);
                }
            }

            // Once a quick chip force that is not a pre-read has completed, the lane's persisted
            // quick chip data is cleared.
            if (quickChip && laneContext.QuickChipData.QuickChip && !laneContext.QuickChipData.PreRead)
            {
                await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(this.DataService, laneContext, request, false, true).ConfigureAwait(true);
            }
            return response;

        }


        /// <summary>
        /// Picks one of four validation branches from the quick chip setting and the PreRead and
        /// QuickChip flags, then copies request values into initializeDto. Any validation failure
        /// throws RequestValidationException with the error messages joined by commas, e.g. "A,B".
        /// </summary>
        internal void VerifyAndMapApiValuesToProcessProperties(ForceCreditRequest request, CardForceInitializeDto initializeDto)
        {
            // Lodging defaults are applied before any branch validates the request.
            request.SetLodgingDefaults();
            if ((initializeDto.Lane.StoreConfiguration.QuickChipEnabled ?? initializeDto.Lane.Config.Application.QuickChip) && request.PreRead)
            {
                var cacheTransactionAmount = request.TransactionAmount;
                // During pre-read validation the amount is replaced with "1.0" so the amount rules
                // pass, and the client's value is put back after validation succeeds.
                request.TransactionAmount = "1.0";
                initializeDto.IsPreRead = request.PreRead;
                // A CheckForPreReadId sent with the request takes precedence over the lane's
                // configured value.
                initializeDto.CheckForPreReadId = request.CheckForPreReadId ?? initializeDto.Lane.Config.Application.CheckForPreReadId;
                var validationResult = validationProvider.Validate(request);
                if (!validationResult.IsValid)
                {
                    throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
                }
                request.TransactionAmount = cacheTransactionAmount;
             }
             else if (!request.PreRead && !request.QuickChip)
             {
                // For a plain force, the parsed amount is stored both on the DTO and on its
                // Transaction.
                initializeDto.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault();

                initializeDto.Transaction.TransactionAmount = initializeDto.TransactionAmount;
                var validationResult = validationProvider.Validate(request);
                if (!validationResult.IsValid)
                {
                    throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
                }
            }
            else if (!request.PreRead && request.QuickChip)
            {
                initializeDto.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault();
                initializeDto.IsQuickChip = request.QuickChip;
                var validationResult = validationProvider.Validate(request);
                if (!validationResult.IsValid)
                {
                    throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
                }

            }
            else
            {
                // This branch is reached only when PreRead is true while quick chip is disabled
                // for the store and application; it validates without replacing the amount.
                var validationResult = validationProvider.Validate(request);
                if (!validationResult.IsValid)
                {
                    throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
                }
            }

            ParseHttpHeadersAndValidate(initializeDto.Application, initializeDto.Credentials);

            // Nullable request settings override the lane's transaction settings only when they
            // are set.
            initializeDto.AllowPartialApprovals = request.Configuration.AllowPartialApprovals ?? initializeDto.Lane.Config.Transaction.AllowPartialApprovals;
            initializeDto.CheckForDuplicateTransactions = request.Configuration.CheckForDuplicateTransactions ?? initializeDto.Lane.Config.Transaction.CheckForDuplicateTransactions;
            initializeDto.PromptForSignature = request.Configuration.PromptForSignature.ParseToEnum<TransactionDataSignaturePromptOptionDto>();

            if (request.Configuration.MarketCode == MarketCode.Default)
            {
                // An unset (Default) market code falls back to the lane's configured code. If that also
                // resolves to Default, the request fails with ArgumentException.
                request.Configuration.MarketCode = initializeDto.Lane.Config.Transaction.MarketCode.ParseToEnum<MarketCode>();
                // This check is reached only when the request sent Default; after the lane
                // fallback, Default still means no usable code was found.
                if (request.Configuration.MarketCode == MarketCode.Default)
                {
                    throw new ArgumentException("Market code must be a non default value", "MarketCode");
                }
            }

            if (request.Configuration == null)
            {
                request.Configuration = new ForceCreditRequestConfiguration();
            }

            if (request.Lodging != null && request.Lodging.ExtraChargesDetail == null)
            {
                // A lodging section without extra charges gets a one-slot array whose element
                // stays null.
                request.Lodging.ExtraChargesDetail = new LodgingExtraChargesDetail[1];
            }

            // Configuration values still null are filled from the lane configuration.
            request.Configuration.OverwriteRequestConfigWithLaneConfigIfNull(initializeDto.Lane.Config);
            if (request.Address != null)
            {
                // The address is copied field by field into a new AddressDto, and only when one
                // was supplied.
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

            initializeDto.Transaction.ApprovalNumber = request.ApprovalNumber;
            // The enum cast maps by underlying numeric value, and a null code stays null.
            initializeDto.Transaction.CardHolderPresentCode = (CardHolderPresentCodeDto?)request.CardHolderPresentCode;
            initializeDto.Transaction.ReferenceNumber = request.ReferenceNumber;
            initializeDto.Transaction.SalesTaxAmount = request.SalesTaxAmount;
            // By this point a pre-read request has its original amount back, so the pipeline sees
            // the client's amount rather than "1.0".
            initializeDto.Transaction.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault();
            initializeDto.CommercialCardCustomerCode = request.CommercialCardCustomerCode;
            initializeDto.RecurringPaymentType = request.RecurringPaymentType;
            initializeDto.SubmissionType = request.SubmissionType;
            initializeDto.NetworkTransactionID = request.NetworkTransactionID;
            initializeDto.RequestId = request.RequestId;
            initializeDto.ShiftId = request.ShiftId;
            initializeDto.TicketNumber = request.TicketNumber;
            // The market code is known to be non-Default here, because the earlier check throws
            // otherwise.
            initializeDto.MarketCode = request.Configuration.MarketCode.ParseToEnum<MarketCodeDto>();
            // AutoRental is mapped only when the request includes it; otherwise the DTO value is
            // null.
            initializeDto.AutoRental = request.AutoRental?.ToDto();
            initializeDto.InvokeManualEntry = request.InokeManualEntry;
            initializeDto.DisplayTransactionAmount = request.DisplayTransactionAmount;

            if (request.Lodging != null)
            {
                // Lodging data is mapped into a new LodgingDto only when the request has a lodging
                // section.
                initializeDto.Lodging = new LodgingDto();
                initializeDto.Lodging.PopulateUsing(request.Lodging);
            }

            initializeDto.ClerkNumber = request.ClerkNumber;
        }
    }
}
