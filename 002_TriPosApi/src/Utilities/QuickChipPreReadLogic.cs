/*
 * Keeps a lane's QuickChip state consistent across two requests: a PreRead reads the card and
 * stores its data, and a later QuickChip request supplies the amount and finishes.
 * ValidateQuickChipPreReadState checks flags, configuration and call order against the lane's
 * QuickChipData. On success it records the new flags; on failure it clears the state, may reset
 * the pin pad and throws. After a successful pre-read, SetDefaultPreReadResponsesAsync zeroes the
 * amounts and persists the card data, possibly arming a one-shot clearing timer.
 * InitializePipelineFromQuickChipPreReadData copies the stored data back into the finishing
 * request's DTO.
 */
namespace TriPos.Api.Utilities
{
    using System;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using global::TriPos.Api.Exceptions;
    using global::TriPos.Api.ServiceModels;
    using global::TriPos.Pipeline.Common;
    using global::TriPos.Pipeline.Pipelines.Dto;
    using global::TriPos.Shared.Common;
    using global::TriPos.Shared.Logging;
    using global::TriPos.Shared.Models;
    using global::TriPos.Shared.Requests;
    using global::TriPos.Shared.Services;
    using PaymentType = global::TriPos.Shared.Common.PaymentType;
    using TransactionFlowStatus = global::TriPos.Shared.Common.TransactionFlowStatus;

    /// <summary>
    /// QuickChipPreReadLogic Validations and methods for PreRead and QuickChip transactions
    /// </summary>
    public static class QuickChipPreReadLogic
    {
        /// <summary>
        /// Task Continuation Options
        /// </summary>
        private const TaskContinuationOptions ContinuationOptions = TaskContinuationOptions.LongRunning
                                                                    | TaskContinuationOptions.NotOnFaulted
                                                                    | TaskContinuationOptions.NotOnCanceled;

        /// <summary>
        /// Validates the state of the quick chip pre read
        /// </summary>
        /// <param name="quickChipEnabled">if set to <c>true</c> quick chip is enabled.</param>
        /// <param name="preReadRequested">if set to <c>true</c> quick chip pre read is requested.</param>
        /// <param name="quickChipRequested">if set to <c>true</c> quick chip is requested.</param>
        /// <param name="quickChipMessage">The quick chip message.</param>
        /// <param name="laneContext">The lane context.</param>
        /// <param name="response">The card response.</param>
        /// <param name="transactionRequest">The transaction request.</param>
        /// <param name="transactionType">The quick chip transaction type.</param>
        /// <param name="PreReadId">The pre read id.</param>
        /// <exception cref="TriPos.Api.Exceptions.RequestValidationException">Returns Error.</exception>
        public static void ValidateQuickChipPreReadState(
            bool quickChipEnabled,
            bool preReadRequested,
            bool quickChipRequested,
            out string quickChipMessage,
            ILaneContext laneContext,
            BaseCardResponse response,
            string transactionRequest,
            QuickChipTransactionType transactionType,
            Guid? PreReadId)
        {
            // Errors accumulate on response, while quickChipMessage ends up holding only the last
            // message written, which is the text carried by any exception thrown below.
            quickChipMessage = string.Empty;

            // Disposing and nulling the lane's timer stops a pending clear, armed by
            // PersistQuickChipDataAsync, from wiping QuickChipData while this request validates
            // and uses it.
            if (quickChipEnabled)
            {
                //// Dispose the previously created timer if any
                laneContext.ClearQuickChipDataTimer?.Dispose();

                laneContext.ClearQuickChipDataTimer = null;
            }

            // Validate if supported processor if Quick Chip is requested/PreRead is requested
            if (quickChipEnabled)
            {
                var processor = laneContext.Config.Host.Processor;

                // A Creditcall processor is rejected even when QuickChip is enabled; the error is
                // recorded and the remaining checks still run.
                if (processor.Equals(ProcessorName.Creditcall))
                {
                    quickChipMessage = $"Cannot request QuickChip functionality when processor is {laneContext.Config.Host.Processor}.";
                    response.AddError(quickChipMessage);
                    response.AddLog(quickChipMessage);
                }
            }

            // Validate if pre-read/quick chip capabilities and configuration are in-sync.
            if (!quickChipEnabled && (preReadRequested || quickChipRequested))
            {
                // When QuickChip is disabled, asking for either PreRead or QuickChip is an error;
                // asking for neither passes.
                quickChipMessage = "Cannot request QuickChip functionality when QuickChip NOT supported/enabled for this merchant.";
                response.AddError(quickChipMessage);
                response.AddLog(quickChipMessage);
            }

            // A single request may start a pre-read or finish one, never both.
            if (quickChipEnabled && preReadRequested && quickChipRequested)
            {
                quickChipMessage = "QuickChip capability is supported for merchant, however cannot request PreRead and QuickChip " + transactionRequest + " transaction in same request.";

                response.AddError(quickChipMessage);

                response.AddLog(quickChipMessage);
            }

            // Validate proper pre-read and quick chip request sequence
            if (!response.HasErrors)
            {
                if (!quickChipEnabled)
                {
                    // With QuickChip disabled and no errors, nothing further applies, so the
                    // method returns without touching lane state.
                    return;
                }

                // With QuickChip enabled, the lane must already hold a QuickChipData instance;
                // otherwise the message at the else branch is recorded.
                if (laneContext.QuickChipData != null)
                {
                    // Finishing a QuickChip needs three things to hold: a PreReadId when
                    // CheckForPreReadId is set, a stored pre-read waiting for its amount, and the
                    // same transaction type as that pre-read.
                    if (quickChipRequested)
                    {
                        // Validate PreReadid
                        if ((PreReadId == null || PreReadId == Guid.Empty) && laneContext.QuickChipData.CheckForPreReadId)
                        {
                            quickChipMessage = "PreReadId is either missing or invalid.";
                            response.AddError(quickChipMessage);
                            response.AddLog(quickChipMessage);
                        }

                        // Validate Quick Chip is expected request
                        if (!laneContext.QuickChipData.WaitingForAmount)
                        {
                            quickChipMessage = "Cannot request to finish QuickChip " + transactionRequest + " when PreRead request NOT done.";

                            response.AddError(quickChipMessage);

                            response.AddLog(quickChipMessage);
                        }

                        // Validate Transaction type matched when previously requested PreRead
                        if (laneContext.QuickChipData.QuickChipType != transactionType)
                        {
                            quickChipMessage = "QuickChip capability is supported for merchant, however cannot request QuickChip " + transactionRequest + " transaction finalization when preceding PreRead was NOT for a " + transactionRequest + ".";

                            response.AddError(quickChipMessage);

                            response.AddLog(quickChipMessage);
                        }
                    }
                    else if (laneContext.QuickChipData != null && laneContext.QuickChipData.PreRead && laneContext.QuickChipData.WaitingForAmount)
                    {
                        if (!preReadRequested)
                        {
                            quickChipMessage = "Invalid sequence for pre-read. Cannot request normal " + transactionRequest + " when there was a preceding PreRead request.";

                            response.AddError(quickChipMessage);

                            response.AddLog(quickChipMessage);
                        }
                        else
                        {
                            quickChipMessage = "Invalid sequence for pre-read. Cannot request another QuickChip " + transactionRequest + " PreRead when there was a preceding PreRead request.";

                            response.AddError(quickChipMessage);

                            response.AddLog(quickChipMessage);
                        }
                    }

                    // Validation has passed - set values
                    if (!response.HasErrors)
                    {
                        // The requested flags, type and enabled state are stored only after every
                        // check has passed, so a failed request leaves the earlier flags
                        // unchanged.
                        laneContext.QuickChipData.PreRead = preReadRequested;
                        laneContext.QuickChipData.QuickChip = quickChipRequested;
                        laneContext.QuickChipData.QuickChipType = transactionType;
                        laneContext.QuickChipData.IsQuickChipEnabledInConfig = quickChipEnabled;
                    }
                }
                else
                {
                    quickChipMessage = "There was a problem with initializing QuickChipData.";
                    response.AddError(quickChipMessage);
                    response.AddLog(quickChipMessage);
                }
            }

            // With QuickChip disabled there is no lane state to clear, so an error throws here at
            // once. Any call that gets past this point therefore has QuickChip enabled.
            if (response.HasErrors && !quickChipEnabled)
            {
                throw new RequestValidationException(quickChipMessage);
            }

            // Validate that transaction has same id
            if (quickChipRequested && PreReadId != null)
            {
                // The supplied id must equal NewPreReadID, which SetQuickChipDataFromPipeline
                // generated when the pre-read was stored. An empty Guid, or CheckForPreReadId
                // being false, skips this comparison.
                if (PreReadId != Guid.Empty
                    && laneContext.QuickChipData.CheckForPreReadId
                    && PreReadId != laneContext.QuickChipData.NewPreReadID)
                {
                    quickChipMessage = "PreReadId is incorrect.";
                    response.AddError(quickChipMessage);
                    response.AddLog(quickChipMessage);
                }
            }

            // With no errors, the stored pre-read data is kept for the next request.
            if (!response.HasErrors)
            {
                return;
            }

            if (!quickChipEnabled)
            {
                return;
            }

            // Emptiness is read before the clear below, since clearing would make it empty. A null
            // QuickChipData counts as not empty, so the pin pad is then reset.
            var isQuickChipDataEmpty = laneContext.QuickChipData?.IsQuickChipDataEmpty() ?? false;

            // On any error the lane's pre-read data is dropped, so the next request starts with no
            // pre-read pending.
            ClearPersistedQuickChipData(laneContext);

            //// Reset if there was an active state
            if (response.HasErrors && quickChipEnabled)
            {
                if (!isQuickChipDataEmpty)
                {
                    // The pin pad is reset only when there was stored pre-read data to abandon.
                    laneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }

                // Errors always end in this exception once QuickChip is enabled, after the state
                // has been cleared.
                throw new RequestValidationException(quickChipMessage);
            }
        }

        /// <summary>
        /// Clears the persisted quick chip data.
        /// </summary>
        /// <param name="laneContext">The lane context.</param>
        private static void ClearPersistedQuickChipData(ILaneContext laneContext)
        {
            // A lane without QuickChipData is left as it is.
            laneContext.QuickChipData?.Clear();
        }

        /// <summary>
        /// Initializes the pipeline from quick chip pre read data.
        /// </summary>
        /// <param name="quickChipEnabled">if set to <c>true</c> [quick chip enabled].</param>
        /// <param name="preReadRequested">if set to <c>true</c> [pre read requested].</param>
        /// <param name="quickChipRequested">if set to <c>true</c> [quick chip requested].</param>
        /// <param name="requestedProvisionalAmount">The requested provisional amount.</param>
        /// <param name="requestedTipAmount">The requested tip amount.</param>
        /// <param name="quickChipPreReadDto">The quick chip pre read dto.</param>
        /// <param name="quickChipData">The quick chip data.</param>
        public static void InitializePipelineFromQuickChipPreReadData(
            bool quickChipEnabled,
            bool preReadRequested,
            bool quickChipRequested,
            decimal requestedProvisionalAmount,
            decimal requestedTipAmount,
            IQuickChipPreReadDto quickChipPreReadDto,
            IQuickChipData quickChipData)
        {
            // Without stored QuickChip data, the DTO is left unchanged.
            if (quickChipData == null)
            {
                return;
            }

            // When the stored state is a pre-read, the DTO gets amounts for the card read. A
            // provisional amount of zero or less becomes a transaction amount of 1.0. For example,
            // 0 gives TransactionAmount 1.0 with ProvisionalAmount 0, while 12.50 gives 12.50 for
            // both. The same value is copied to Transaction.TransactionAmount and OriginalAmount.
            if (quickChipEnabled && quickChipData.PreRead)
            {
                var provisionalAmount = requestedProvisionalAmount;

                quickChipPreReadDto.TransactionAmount = provisionalAmount > 0 ? provisionalAmount : 1.0m;
                quickChipPreReadDto.ProvisionalAmount = provisionalAmount;
                quickChipPreReadDto.TipAmount = requestedTipAmount;
                quickChipPreReadDto.CashbackAmount = quickChipData.CashBackAmount;
                // A missing Transaction section is created so that its amount can be set.
                quickChipPreReadDto.Transaction ??= new TransactionRequestTransactionSection();
                quickChipPreReadDto.Transaction.TransactionAmount = quickChipPreReadDto.TransactionAmount;
                quickChipPreReadDto.OriginalAmount = quickChipPreReadDto.Transaction.TransactionAmount;
            }

            // Initialize pipeline fom quick chip pre read data
            if (!quickChipEnabled || !quickChipRequested || !quickChipData.WaitingForAmount)
            {
                return;
            }

            // The lane's state now marks a QuickChip finish in progress.
            quickChipData.QuickChip = true;

            quickChipData.PreRead = preReadRequested;

            // Card data is chosen by family, in this order: keyed, swiped, contact ICC,
            // contactless MSD, contactless ICC. Within a family, the encrypted form replaces the
            // plain one when both are set. For example, plain and encrypted keyed data together
            // give the encrypted keyed data.
            if (quickChipData.KeyedCardData is { } keyedCardData)
            {
                quickChipPreReadDto.CardData = keyedCardData;
                if (quickChipData.EncryptedKeyedCardData is { } encryptedKeyedCardData)
                {
                    quickChipPreReadDto.CardData = encryptedKeyedCardData;
                }
            }
            else if (quickChipData.EncryptedKeyedCardData is { } encryptedKeyedCardData)
            {
                quickChipPreReadDto.CardData = encryptedKeyedCardData;
                if (quickChipData.KeyedCardData is { } keyedCardData2)
                {
                    quickChipPreReadDto.CardData = keyedCardData2;
                }
            }
            else if (quickChipData.SwipedCardData is { } swipedCardData)
            {
                quickChipPreReadDto.CardData = swipedCardData;
                if (quickChipData.EncryptedSwipedCardData is { } encryptedSwipedCardData)
                {
                    quickChipPreReadDto.CardData = encryptedSwipedCardData;
                }
            }
            else if (quickChipData.EncryptedSwipedCardData is { } encryptedSwipedCardData)
            {
                quickChipPreReadDto.CardData = encryptedSwipedCardData;
                if (quickChipData.SwipedCardData is { } swipedCardData2)
                {
                    quickChipPreReadDto.CardData = swipedCardData2;
                }
            }
            else if (quickChipData.ContactIccCardData is { } contactIccCardData)
            {
                quickChipPreReadDto.CardData = contactIccCardData;
                if (quickChipData.EncryptedContactIccCardData is { } encryptedContactIccCardData)
                {
                    quickChipPreReadDto.CardData = encryptedContactIccCardData;
                }
            }
            else if (quickChipData.EncryptedContactIccCardData is { } encryptedContactIccCardData)
            {
                quickChipPreReadDto.CardData = encryptedContactIccCardData;
                if (quickChipData.ContactIccCardData is { } contactIccCardData2)
                {
                    quickChipPreReadDto.CardData = contactIccCardData2;
                }
            }
            else if (quickChipData.ContactlessMsdCardData is { } contactlessMsdCardData)
            {
                quickChipPreReadDto.CardData = contactlessMsdCardData;
                if (quickChipData.EncryptedContactlessMsdCardData is { } encryptedContactlessMsdCardData)
                {
                    quickChipPreReadDto.CardData = encryptedContactlessMsdCardData;
                }
            }
            else if (quickChipData.EncryptedContactlessMsdCardData is { } encryptedContactlessMsdCardData)
            {
                quickChipPreReadDto.CardData = encryptedContactlessMsdCardData;
                if (quickChipData.ContactlessMsdCardData is { } contactlessMsdCardData2)
                {
                    quickChipPreReadDto.CardData = contactlessMsdCardData2;
                }
            }
            else if (quickChipData.ContactlessIccCardData is { } contactlessIccCardData)
            {
                quickChipPreReadDto.CardData = contactlessIccCardData;
                if (quickChipData.EncryptedContactlessIccCardData is { } encryptedContactlessIccCardData)
                {
                    quickChipPreReadDto.CardData = encryptedContactlessIccCardData;
                }
            }
            else if (quickChipData.EncryptedContactlessIccCardData is { } encryptedContactlessIccCardData)
            {
                quickChipPreReadDto.CardData = encryptedContactlessIccCardData;
                if (quickChipData.ContactlessIccCardData is { } contactlessIccCardData2)
                {
                    // Along with choosing the plain contactless ICC data, this branch sets the
                    // requested cashback to zero.
                    quickChipPreReadDto.CardData = contactlessIccCardData2;

                    // should not cashback on contactless
                    quickChipPreReadDto.RequestedCashbackAmount = decimal.Zero;
                }
            }
            else
            {
                // When no stored card data exists, CardData is set to null.
                quickChipPreReadDto.CardData = null;
            }

            // The fields copied from here on reverse SetQuickChipDataFromPipeline. When the
            // pre-read block above also ran, its tip, transaction, provisional and cashback
            // amounts are replaced by the stored values.
            quickChipPreReadDto.PaymentType = quickChipData.PaymentType;

            quickChipPreReadDto.CardPinData = quickChipData.CardPinData;

            quickChipPreReadDto.TransactionType = quickChipData.TransactionType;

            quickChipPreReadDto.PinBypassed = quickChipData.PinBypassed;

            quickChipPreReadDto.PinVerified = quickChipData.PinVerified;

            quickChipPreReadDto.SignatureStatusCodeDto = quickChipData.SignatureStatusCode;

            quickChipPreReadDto.SignatureData = quickChipData.SignatureData;

            quickChipPreReadDto.TipAmount = quickChipData.TipAmount;

            quickChipPreReadDto.TransactionAmount = quickChipData.TransactionAmount;

            quickChipPreReadDto.EntryMode = quickChipData.EntryMode;

            quickChipPreReadDto.EmvFallback = quickChipData.EmvFallback;

            quickChipPreReadDto.ProvisionalAmount = quickChipData.ProvisionalAmount;

            quickChipPreReadDto.CashbackAmount = quickChipData.CashBackAmount;

            quickChipPreReadDto.PinlessPosConversionIndicator = quickChipData.PinlessPosConversionIndicator;
        }

        /// <summary>
        /// Sets the quick chip data from pipeline.
        /// </summary>
        /// <param name="pipeLineResponse">The pipe line response.</param>
        /// <param name="quickChipData">The quick chip data.</param>
        /// <param name="transactionType">The quick chip transaction type.</param>
        public static void SetQuickChipDataFromPipeline(
            IQuickChipPreReadDto pipeLineResponse,
            IQuickChipData quickChipData,
            QuickChipTransactionType transactionType)
        {
            // This stores a pipeline result as a pending pre-read. QuickChip is false and
            // WaitingForAmount is true, which is the state ValidateQuickChipPreReadState requires
            // before a QuickChip finish is allowed.
            quickChipData.QuickChip = false;
            quickChipData.WaitingForAmount = true;
            quickChipData.QuickChipType = transactionType;
            quickChipData.PaymentType = pipeLineResponse.PaymentType;
            quickChipData.CardPinData = pipeLineResponse.CardPinData;
            quickChipData.TransactionType = pipeLineResponse.TransactionType;
            quickChipData.PinBypassed = pipeLineResponse.PinBypassed;
            quickChipData.PinVerified = pipeLineResponse.PinVerified;
            quickChipData.SignatureStatusCode = pipeLineResponse.SignatureStatusCodeDto;
            quickChipData.SignatureData = pipeLineResponse.SignatureData;
            quickChipData.TipAmount = pipeLineResponse.TipAmount;
            // The stored transaction amount excludes the tip. For example, an original amount of
            // 25.00 with a tip of 5.00 stores 20.00.
            quickChipData.TransactionAmount = pipeLineResponse.OriginalAmount - pipeLineResponse.TipAmount;
            quickChipData.EntryMode = pipeLineResponse.EntryMode;
            quickChipData.EmvFallback = pipeLineResponse.EmvFallback;
            quickChipData.ProvisionalAmount = pipeLineResponse.ProvisionalAmount;
            quickChipData.EbtType = pipeLineResponse.EbtType;
            quickChipData.CurrencyCode = pipeLineResponse.CurrencyCode;
            // Cashback is stored as zero for InsertedContactless entry and otherwise copied from
            // the pipeline.
            quickChipData.CashBackAmount = quickChipData.EntryMode == TransactionDataEntryModeDto.InsertedContactless
                ? decimal.Zero
                : pipeLineResponse.CashbackAmount;
            quickChipData.PinlessPosConversionIndicator = pipeLineResponse.PinlessPosConversionIndicator;
            // A new id is created for every stored pre-read; the finishing request must send it
            // back when CheckForPreReadId is set.
            quickChipData.NewPreReadID = Guid.NewGuid();
            quickChipData.CheckForPreReadId = pipeLineResponse.CheckForPreReadId;

            // A transaction counts as debit only if the card is debit-capable and the payment type
            // is Debit.
            quickChipData.IsTransactionDebit = pipeLineResponse.IsCardDebitCapable && pipeLineResponse.PaymentType == PaymentType.Debit;
            quickChipData.IsCardCreditCapable = pipeLineResponse.IsCardCreditCapable;
            quickChipData.IsCardDebitCapable = pipeLineResponse.IsCardDebitCapable;
            quickChipData.IsCardGiftCapable = pipeLineResponse.IsCardGiftCapable;
            quickChipData.IsCardFleetCapable = pipeLineResponse.IsCardFleetCapable;

            // The card data goes into the field pair that matches the entry mode. The encrypted
            // type is tried first with an as cast, and the plain type only when that cast yields
            // null. An entry mode not listed stores no card data.
            switch (quickChipData.EntryMode)
            {
                case TransactionDataEntryModeDto.Keyed:
                    quickChipData.EncryptedKeyedCardData = pipeLineResponse.CardData as EncryptedKeyedCardData;
                    if (quickChipData.EncryptedKeyedCardData is null)
                    {
                        quickChipData.KeyedCardData = pipeLineResponse.CardData as KeyedCardData;
                    }

                    break;
                case TransactionDataEntryModeDto.Swiped:
                // A keyed fallback swipe is stored in the swiped fields, the same as a swipe.
                case TransactionDataEntryModeDto.KeyedFallbackSwipe:
                    quickChipData.EncryptedSwipedCardData = pipeLineResponse.CardData as EncryptedSwipedCardData;
                    if (quickChipData.EncryptedSwipedCardData is null)
                    {
                        quickChipData.SwipedCardData = pipeLineResponse.CardData as SwipedCardData;
                    }

                    break;
                case TransactionDataEntryModeDto.ContactIcc:
                    // For contact ICC the plain type is cast first. If the object is also an
                    // EncryptedContactIccCardData, it is stored in both fields.
                    quickChipData.ContactIccCardData = pipeLineResponse.CardData as ContactIccCardData;
                    if (quickChipData.ContactIccCardData is not null)
                    {
                        if (quickChipData.ContactIccCardData is EncryptedContactIccCardData encryptedContactIccCardData)
                        {
                            quickChipData.EncryptedContactIccCardData = encryptedContactIccCardData;
                        }
                    }

                    break;
                // ContactlessIcc entry is stored in the contactless magnetic stripe fields, while
                // InsertedContactless below uses the contactless ICC fields.
                case TransactionDataEntryModeDto.ContactlessIcc:
                    quickChipData.EncryptedContactlessMsdCardData = pipeLineResponse.CardData as EncryptedContactlessMagneticStripeCardData;
                    if (quickChipData.EncryptedContactlessMsdCardData is null)
                    {
                        quickChipData.ContactlessMsdCardData = pipeLineResponse.CardData as ContactlessMagneticStripeCardData;
                    }

                    break;
                case TransactionDataEntryModeDto.InsertedContactless:
                    quickChipData.EncryptedContactlessIccCardData = pipeLineResponse.CardData as EncryptedContactlessIccCardData;
                    if (quickChipData.EncryptedContactlessIccCardData is null)
                    {
                        quickChipData.ContactlessIccCardData = pipeLineResponse.CardData as ContactlessIccCardData;
                    }

                    break;
            }

            // BinFlags is read by reflection on the runtime type of the response. If the type has
            // no such property, BinAttributes becomes an empty string; otherwise it holds the
            // property value's ToString.
            quickChipData.BinAttributes = pipeLineResponse.GetType().GetProperty("BinFlags") == null
                ? string.Empty
                : pipeLineResponse.GetType().GetProperty("BinFlags").GetValue(pipeLineResponse, null).ToString();
        }

        /// <summary>
        /// Clears the persisted quick chip data asynchronous.
        /// </summary>
        /// <param name="dataService">The data service</param>
        /// <param name="laneContext">The lane context.</param>
        /// <param name="laneId">The lane id.</param>
        /// <param name="fromPreReadTimeout">if set to <c>true</c> [from pre read timeout].</param>
        /// <param name="okToReset">if set to <c>true</c> [ok to reset].</param>
        /// <returns>The task.</returns>
        public static async global::System.Threading.Tasks.Task ClearPersistedQuickChipDataAsync(
            IPreReadQuickChipDataService dataService,
            ILaneContext laneContext,
            ILaneIdentifier laneId,
            bool fromPreReadTimeout = false,
            bool okToReset = true)
        {
            // The timer is cleared before the data, so a pending timer cannot fire during the
            // clear. A null laneContext turns both steps into completed tasks.
            try
            {
                await (laneContext?.ClearQuickChipDataTimerAsync() ?? global::System.Threading.Tasks.Task.CompletedTask)
                    .ConfigureAwait(false);

                await (laneContext?.ClearQuickChipDataAsync(fromPreReadTimeout, okToReset) ?? global::System.Threading.Tasks.Task.CompletedTask)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Exceptions are logged against the lane and not rethrown, so a failed clear does
                // not reach the caller or the timer callback.
                Log.Error(e, laneId);
            }
        }

        /// <summary>
        /// Sets the default pre-read responses
        /// </summary>
        /// <param name="dataService">The data service</param>
        /// <param name="laneId">The lane identifier</param>
        /// <param name="response">The base card response.</param>
        /// <param name="pipelineResponse">The pipeline response</param>
        /// <param name="quickChipTransactionType">The quick chip transaction type.</param>
        /// <returns>The task</returns>
        public static async Task SetDefaultPreReadResponsesAsync(
            IPreReadQuickChipDataService dataService,
            ILaneIdentifier laneId,
            BaseCardResponse response,
            ITransactionPipelineDto pipelineResponse,
            QuickChipTransactionType quickChipTransactionType)
        {
            // A pre-read approves no money, so the total, approved and subtotal amounts are
            // reported as zero.
            pipelineResponse.Response.TotalAmount = 0.0M;
            pipelineResponse.Response.ApprovedAmount = 0.0M;
            pipelineResponse.Response.SubTotalAmount = 0.0M;

            // A keyed fallback swipe reported in the response is copied onto the pipeline's own
            // entry mode.
            if (pipelineResponse.Response.EntryMode == TransactionDataEntryModeDto.KeyedFallbackSwipe)
            {
                pipelineResponse.EntryMode = TransactionDataEntryModeDto.KeyedFallbackSwipe;
            }

            // The timestamp is the server's local time, formatted with the invariant culture.
            pipelineResponse.Response.TransactionDateTime =
                DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Only a processed or successful pre-read is turned into QuickChipDataAvailable and
            // persisted. Other statuses return with zero amounts and no stored data. The pipeline
            // response must implement IQuickChipPreReadDto, or the cast throws.
            if (pipelineResponse.Response.StatusCode == TransactionFlowStatus.Processed ||
                pipelineResponse.Response.StatusCode == TransactionFlowStatus.Success)
            {
                pipelineResponse.Response.StatusCode = TransactionFlowStatus.QuickChipDataAvailable;

                await PersistQuickChipDataAsync(dataService, laneId, (IQuickChipPreReadDto)pipelineResponse, quickChipTransactionType).ConfigureAwait(false);
            }

            // The caller's total comes from the pipeline total, which was set to zero above.
            response.TotalAmount = pipelineResponse.Response.TotalAmount;
        }

        /// <summary>
        /// Persists the quick chip data asynchronous.
        /// </summary>
        /// <param name="dataService">The data service</param>
        /// <param name="laneId">the lane Id</param>
        /// <param name="pipeLineResponse">The pipeline response</param>
        /// <param name="quickChipTransactionType">The quick chip transaction type.</param>
        /// <returns>The async Task.</returns>
        private static async Task PersistQuickChipDataAsync(
            IPreReadQuickChipDataService dataService,
            ILaneIdentifier laneId,
            IQuickChipPreReadDto pipeLineResponse,
            QuickChipTransactionType quickChipTransactionType)
        {
            // A lane without a QuickChipData instance stores nothing and arms no timer.
            if (pipeLineResponse.Lane.QuickChipData == null)
            {
                return;
            }

            // The configured lifetime is multiplied by 1000 to get milliseconds; for example, 30
            // becomes 30000. The ?? throws ArgumentNullException when the converted lifetime is
            // null.
            int quickChipDataLifetime =
                (int?)pipeLineResponse.Lane.StoreConfiguration.QuickChipDataLifetime * 1000 ??
                throw new System.ArgumentNullException(nameof(pipeLineResponse.Lane.StoreConfiguration.QuickChipDataLifetime));

            SetQuickChipDataFromPipeline(pipeLineResponse, pipeLineResponse.Lane.QuickChipData, quickChipTransactionType);

            // The clearing timer is armed unless the card was read by contact ICC and the pin pad
            // does not wait for card removal.
            if (pipeLineResponse.CardData.EntryMode != TransactionDataEntryModeDto.ContactIcc ||
                pipeLineResponse.Lane.PinPad.WaitForCardToBeRemoved)
            {
                // A timer built with only a callback does not start until Change is called. Its
                // callback clears the data with fromPreReadTimeout and okToReset both true.
                var timer = new Timer(async state =>
                {
                    await ClearPersistedQuickChipDataAsync(dataService, pipeLineResponse.Lane, laneId, true, true);
                });

                // A period of -1 makes the timer fire once, after the lifetime in milliseconds.
                // The timer is kept on the lane so that the next validation can dispose it.
                timer.Change(quickChipDataLifetime, -1);
                pipeLineResponse.Lane.ClearQuickChipDataTimer = timer;
            }

            // Dividing by 1000 turns the lifetime back into seconds for the log message.
            Log.Info($"Since Quick Chip is enabled, timer created to clear pre-read data and reset PinPad {pipeLineResponse.Lane.PinPadId} when TTL {quickChipDataLifetime / 1000}s expires.");

            await Task.CompletedTask;
        }
    }
}
