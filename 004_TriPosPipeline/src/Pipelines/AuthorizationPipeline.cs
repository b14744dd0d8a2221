/*
 * Builds the authorization workflow as an ordered list of operation types, then fills the pipeline
 * DTO that those operations share and trims the list to fit the request. InitializePipelineData
 * copies request, transaction and lane-config values onto the DTO. It then removes operations
 * based on the credit surcharge, the dynamic currency conversion settings and the lane's quick
 * chip step. Operations are only ever removed here, never reordered. CheckIfPipelineCanRun rejects
 * a request with no Lane or Transaction section, the two sections the copying code reads from.
 */
using System;
using TriPos.Hosts.Common;
using TriPos.PinPads;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// Pipeline class to run transaction workflow for Authorization
    /// </summary>
    public class AuthorizationPipeline : TransactionPipelineBase<AuthorizationInitializeDto, AuthorizationTransactionPipelineDto>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AuthorizationPipeline()
        {
            //  This list enumerates all the steps we should take. The order here is important, as it sets the execution order of the pipeline.
            this.OperationTypes.Add(typeof(InitializePipelineOperation));
            // The list holds fifteen types. InitializePipelineData only calls RemoveOperation on
            // it, so the relative order set here holds for every quick chip step.
            this.OperationTypes.Add(typeof(ObtainCardDataOperation));
            this.OperationTypes.Add(typeof(ProcessCardDataOperation));
            this.OperationTypes.Add(typeof(GetPaymentTypeForAuthorizationOperation));
            this.OperationTypes.Add(typeof(CheckCardTypeOperation));
            this.OperationTypes.Add(typeof(ConfirmCreditSurchargeAmountOperation));
            this.OperationTypes.Add(typeof(ConfirmTotalAmountOperation));
            this.OperationTypes.Add(typeof(CreateTransactionFlowOperation));
            this.OperationTypes.Add(typeof(UserInteractionOperation));
            this.OperationTypes.Add(typeof(PreHostProcessingOperation));
            this.OperationTypes.Add(typeof(InitializeSignatureStatusOperation));
            this.OperationTypes.Add(typeof(DynamicCurrencyConversionOperation));
            this.OperationTypes.Add(typeof(DelayedHostProcessingOperation));
            // CompleteEmvTransactionOperation survives only on the quick chip Initialize step;
            // every other path through InitializePipelineData removes it.
            this.OperationTypes.Add(typeof(CompleteEmvTransactionOperation));
            this.OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
        }

        /// <summary>
        /// Initialize data manually until all the logic is refactored out to Operation classes
        /// </summary>
        protected override void InitializePipelineData(AuthorizationTransactionPipelineDto data)
        {
            //  Pass through for anything not mapped further down
            data.TransactionType = TransactionType.Authorization;
            // Straight copies from the request. The Transaction values come from
            // InitializationData.Transaction, which CheckIfPipelineCanRun requires to be non-null.
            data.ApplicationSection = InitializationData.Application;
            data.Credentials = InitializationData.Credentials;
            data.Lane = InitializationData.Lane;
            data.Address = InitializationData.Transaction.Address;
            data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
            data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
            data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;
            data.SalesTaxAmount = InitializationData.Transaction.SalesTaxAmount;
            // A zero amount is raised to one cent only on the quick chip Initialize step. For
            // example, 0.00 at Initialize gives 0.01, 0.00 at Final stays 0.00, and with no
            // QuickChipData the null-conditional comparison is false, so the request amount is
            // kept.
            data.OriginalAmount = InitializationData.Transaction.TransactionAmount == 0.00M && data.Lane.QuickChipData?.QuickChipStep == QuickChipStep.Initialize ? 0.01M : InitializationData.Transaction.TransactionAmount;
            data.TransactionId = InitializationData.Transaction.TransactionId;
            data.ConvenienceFeeAmount = InitializationData.ConvenienceFeeAmount;
            data.CreditSurchargeAmount = InitializationData.CreditSurchargeAmount;
            data.Healthcare = InitializationData.Healthcare;
            data.RequestId = InitializationData.RequestId;
            data.PromptForSignature = InitializationData.PromptForSignature;
            data.Lodging = InitializationData.Lodging;
            data.AutoRental = InitializationData.AutoRental;
            data.AllowPartialApprovals = InitializationData.AllowPartialApprovals;
            data.ClerkNumber = InitializationData.ClerkNumber;
            data.MarketCode = InitializationData.MarketCode;
            // BinFileName, IsPinPadInteractiveMode and IsUnattended come from the lane
            // configuration, not from the request.
            data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
            data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;
            data.PaymentAccount = InitializationData.PaymentAccount;
            data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;
            data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
            data.RecurringPaymentType = InitializationData.RecurringPaymentType;
            data.SubmissionType = InitializationData.SubmissionType;
            data.NetworkTransactionID = InitializationData.NetworkTransactionID;
            data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
            data.ShiftId = InitializationData.ShiftId;
            data.NonFinancialExpected = InitializationData.Transaction.NonFinancialExpected;
            data.EstimatedAmountIndicator = InitializationData.EstimatedAmountIndicator;
            data.Action = InitializationData.Action;
            data.InvokeManualEntry = InitializationData.InvokeManualEntry;
            data.DisplayTransactionAmount = InitializationData.DisplayTransactionAmount;
            data.TicketNumber = InitializationData.TicketNumber;

            // The tip is copied only when the lane configuration allows tips; otherwise TipAmount
            // keeps the DTO's default and the request's tip is ignored.
            if (InitializationData.Lane.Config.Transaction.IsTipAllowed)
            {
                data.TipAmount = InitializationData.Transaction.TipAmount;
            }

            // A surcharge of exactly 0.00 drops the total-amount confirmation, while
            // ConfirmCreditSurchargeAmountOperation stays in the list.
            if (InitializationData.CreditSurchargeAmount == 0.00M)
            {
                RemoveOperation(typeof(ConfirmTotalAmountOperation));
            }

            //  Initialize data pulled from tran context
            data.CardData = InitializationData.CardData;
            data.CardPinData = InitializationData.CardPinData;
            data.PaymentType = InitializationData.PaymentType;
            data.PinBypassed = InitializationData.PinBypassed;
            data.PinVerified = InitializationData.PinVerified;
            data.SignatureData = InitializationData.SignatureData;
            // SignatureStatusCode is read from the request's SignatureStatusCodeDto and then
            // copied into the DTO's own SignatureStatusCodeDto, so both DTO properties start out
            // equal.
            data.SignatureStatusCode = InitializationData.SignatureStatusCodeDto;
            data.SignatureStatusCodeDto = data.SignatureStatusCode;
            data.EntryMode = InitializationData.EntryMode;
            data.EmvFallback = InitializationData.EmvFallback;

            // DCC is skipped when the lane disables it, when Action equals "store" ignoring case
            // (so "Store" matches too), or for the one pin pad model named here. In each case
            // DCCRequested records the NotRequested enum name as a string.
            if (!InitializationData.Lane.Config.Transaction.IsDynamicCurrencyConversionEnabled ||
               InitializationData.Action.ToLower() == "store" ||
               InitializationData.Lane.PinPad.Model.ToLower() == "s3000")
            {
                RemoveOperation(typeof(DynamicCurrencyConversionOperation));
                data.DCCRequested = DCCRequestStatus.NotRequested.ToString();
            }

            // A token is requested only when a token type other than None is given; TokenProvider
            // stores that enum's integer value.
            if (InitializationData.GetTokenType != TransactionTokenTypeDto.None)
            {
                data.Token = new Shared.Common.Token();
                data.Token.TokenProvider = (int)InitializationData.GetTokenType;
            }

            // With no quick chip data this is a plain authorization. Returning early skips the
            // switch, so IsPreRead, IsQuickChip and CashbackAmount are not set by this method.
            if (data.Lane.QuickChipData == null)
            {
                RemoveOperation(typeof(CompleteEmvTransactionOperation));
                return;
            }

            switch (data.Lane.QuickChipData.QuickChipStep)
            {
                // After these removals, the Initialize step runs: initialize, obtain card data,
                // process card data, payment type, card type check, transaction flow, user
                // interaction, pre-host processing, EMV completion and response building. No
                // delayed host step runs.
                case QuickChipStep.Initialize:

                    RemoveOperation(typeof(InitializeSignatureStatusOperation));
                    RemoveOperation(typeof(DelayedHostProcessingOperation));
                    RemoveOperation(typeof(ConfirmCreditSurchargeAmountOperation));
                    RemoveOperation(typeof(ConfirmTotalAmountOperation));
                    RemoveOperation(typeof(DynamicCurrencyConversionOperation));

                    //  This is only telling us if quick chip is allowed on the terminal through Prism Tables,
                    //  but we do not want to run the whole flow quick-chip style initially, so don't say it
                    //  is quick chip until we've done a pre-read and obtained card data

                    data.IsPreRead = InitializationData.IsPreRead;
                    // This overrides the DisplayTransactionAmount copied from the request above,
                    // for this step only.
                    data.DisplayTransactionAmount = false;

                    // Only the Initialize step overrides Never; every other step keeps the
                    // PromptForSignature value copied from the request.
                    if (InitializationData.PromptForSignature == TransactionDataSignaturePromptOptionDto.Never)
                    {
                        //  We have to tell payware not to do this on initial so we can grab the card, then set back to never at step 2
                        data.PromptForSignature = (TransactionDataSignaturePromptOptionDto)(-1);
                    }

                    break;

                // The card was read in an earlier step, so this run keeps initialize, surcharge
                // confirmation, total confirmation (unless the zero-surcharge rule removed it),
                // transaction flow, signature status, DCC (unless removed above), delayed host
                // processing and response building.
                case QuickChipStep.Tokenization:

                    // CashbackAmount is taken from the DTO's own RequestedCashbackAmount, not from
                    // the request.
                    data.CashbackAmount = data.RequestedCashbackAmount;
                    data.EntryMode = InitializationData.EntryMode;
                    data.IsQuickChip = InitializationData.IsQuickChip;

                    RemoveOperation(typeof(ObtainCardDataOperation));
                    RemoveOperation(typeof(ProcessCardDataOperation));
                    RemoveOperation(typeof(GetPaymentTypeForAuthorizationOperation));
                    RemoveOperation(typeof(CheckCardTypeOperation));
                    RemoveOperation(typeof(UserInteractionOperation));
                    RemoveOperation(typeof(PreHostProcessingOperation));
                    RemoveOperation(typeof(CompleteEmvTransactionOperation));

                    break;

                // Final keeps every operation except EMV completion, so the card read,
                // confirmations, signature status and delayed host processing all run.
                case QuickChipStep.Final:

                    data.CashbackAmount = data.RequestedCashbackAmount;
                    data.EntryMode = InitializationData.EntryMode;

                    RemoveOperation(typeof(CompleteEmvTransactionOperation));

                    break;

                // Any other step, including PreRead, gets the same list as Final, but EntryMode
                // and CashbackAmount are not reassigned here.
                default:

                    RemoveOperation(typeof(CompleteEmvTransactionOperation));

                    break;
            }
        }

        /// <summary>
        /// The Lane check comes first, so a request missing both sections reports the missing
        /// configuration rather than the missing transaction.
        /// </summary>
        protected override void CheckIfPipelineCanRun()
        {
            if (InitializationData.Lane == null)
            {
                throw new Shared.Exceptions.MissingConfigurationException(Shared.Resources.ExceptionMessages.ContextConfigNull);
            }

            if (InitializationData.Transaction == null)
            {
                throw new Shared.Exceptions.PropertyNullException("Transaction", "Transaction section must be specified to process this transaction.");
            }
        }
    }
}
