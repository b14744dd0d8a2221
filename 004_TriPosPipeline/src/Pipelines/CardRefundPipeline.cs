/*
 * Builds the card refund pipeline from eleven operation types in run order. These include a
 * refund-specific payment-type lookup, EBT type selection, delayed host processing and an EMV
 * completion step. InitializePipelineData copies request, lane, card, gift, fleet and token
 * settings onto the refund DTO, then calls RemoveOperation according to the lane's quick-chip
 * step. CheckIfPipelineCanRun rejects a null Lane or Transaction, since the initialization reads
 * both without checking them.
 */
using System;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// Represents a pipeline used to process credit card refund transactions.
    /// </summary>
    public class CardRefundPipeline : TransactionPipelineBase<CardRefundInitializeDto, CardRefundPipelineDto>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardRefundPipeline" /> class.
        /// </summary>
        public CardRefundPipeline()
        {
            // Add operations to the pipeline in an ordered process.
            OperationTypes.Add(typeof(InitializePipelineOperation));
            OperationTypes.Add(typeof(ObtainCardDataOperation));
            OperationTypes.Add(typeof(ProcessCardDataOperation));
            // Unlike the force pipeline, refund has its own payment-type operation plus
            // EbtTypeOperation. Both are removed in the QuickChip step.
            OperationTypes.Add(typeof(GetPaymentTypeForRefundOperation));
            OperationTypes.Add(typeof(EbtTypeOperation));
            OperationTypes.Add(typeof(CreateTransactionFlowOperation));
            OperationTypes.Add(typeof(UserInteractionOperation));
            OperationTypes.Add(typeof(PreHostProcessingOperation));
            // Host processing here is the delayed variant. It is removed in the PreRead step, and
            // that is the only step that keeps CompleteEmvTransactionOperation.
            OperationTypes.Add(typeof(DelayedHostProcessingOperation));
            OperationTypes.Add(typeof(CompleteEmvTransactionOperation));
            OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
        }

        /// <summary>
        /// Initializes the pipeline data.
        /// </summary>
        /// <param name="data">The initialized pipeline data.</param>
        protected override void InitializePipelineData(CardRefundPipelineDto data)
        {
            // Process any validation required for execution of the refund pipeline operations.
            data.TransactionType = TransactionType.Refund;
            // The quick-chip switch at the end reads Lane back as data.Lane, so it must be
            // assigned before that switch.
            data.ApplicationSection = InitializationData.Application;
            data.Credentials = InitializationData.Credentials;
            data.Lane = InitializationData.Lane;
            data.Address = InitializationData.Transaction.Address;
            data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
            data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
            data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;
            data.SalesTaxAmount = InitializationData.Transaction.SalesTaxAmount;
            // Unlike the force pipeline, a zero amount is not raised to 0.01 here: the refund
            // amount is copied exactly as sent, for example 0.00 stays 0.00.
            data.OriginalAmount = InitializationData.Transaction.TransactionAmount;
            data.TransactionId = InitializationData.Transaction.TransactionId;
            data.ConvenienceFeeAmount = InitializationData.ConvenienceFeeAmount;
            data.Healthcare = InitializationData.Healthcare;
            data.RequestId = InitializationData.RequestId;
            data.PromptForSignature = InitializationData.PromptForSignature;
            data.Lodging = InitializationData.Lodging;
            data.AutoRental = InitializationData.AutoRental;
            // The signature threshold comes from lane configuration, not from the request.
            data.CreditSaleSignatureThresholdAmount = InitializationData.Lane.Config.Transaction.CreditSaleSignatureThresholdAmount;
            data.AllowPartialApprovals = InitializationData.AllowPartialApprovals;
            data.ClerkNumber = InitializationData.ClerkNumber;
            data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
            data.RecurringPaymentType = InitializationData.RecurringPaymentType;
            data.SubmissionType = InitializationData.SubmissionType;
            data.NetworkTransactionID = InitializationData.NetworkTransactionID;
            data.ShiftId = InitializationData.ShiftId;
            data.TicketNumber = InitializationData.TicketNumber;
            data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;
            data.MarketCode = InitializationData.MarketCode;

            // Whether debit is allowed follows lane configuration only; nothing in the request
            // changes it.
            data.AllowDebit = InitializationData.Lane.Config.Transaction.IsDebitSupported;
            data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
            data.Action = InitializationData.Action;
            data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
            data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;

            // This property must be managed by the application so that when it is false 
            // the no card prompt is switched to a misread card prompt
            data.InvokeManualEntry = InitializationData.InvokeManualEntry;
            // Copied from the request, then forced to false in the PreRead step below.
            data.DisplayTransactionAmount = InitializationData.DisplayTransactionAmount;

            // The tip is copied only when the lane allows tips; otherwise the request's TipAmount
            // is ignored.
            if (InitializationData.Lane.Config.Transaction.IsTipAllowed)
            {
                data.TipAmount = InitializationData.Transaction.TipAmount;
            }

            // Map the card data from the initialized pipeline data to the card refund pipeline data.
            data.StoreCard = InitializationData.StoreCard;
            data.CardData = InitializationData.CardData;
            data.CardPinData = InitializationData.CardPinData;
            data.PaymentType = InitializationData.PaymentType;
            data.PinBypassed = InitializationData.PinBypassed;
            data.PinVerified = InitializationData.PinVerified;
            data.SignatureData = InitializationData.SignatureData;

            // Ensure backwards compatibility by assigning the same value to both new and old signature status code properties. 
            data.SignatureStatusCode = InitializationData.SignatureStatusCodeDto;
            data.SignatureStatusCodeDto = data.SignatureStatusCode;

            data.EntryMode = InitializationData.EntryMode;
            data.EmvFallback = InitializationData.EmvFallback;
            // Gift card program fields are read from the Transaction section rather than from the
            // top level of the request.
            data.GiftCardProgram = InitializationData.Transaction.GiftCardProgram;
            data.GiftProgramType = InitializationData.Transaction.GiftProgramType;
            data.PinlessPosConversionIndicator = InitializationData.PinlessPosConversionIndicator;

            data.DCCRequested = DCCRequestStatus.NotRequested.ToString();
            data.Fleet = InitializationData.Fleet;
            // A Token is created only when a token type is requested; with None, Token keeps
            // whatever the DTO holds. The provider is the enum's integer value, so an enum member
            // with value 2 is stored as TokenProvider 2.
            if (InitializationData.GetTokenType != TransactionTokenTypeDto.None)
            {
                data.Token = new Token();
                data.Token.TokenProvider = (Int32)InitializationData.GetTokenType;
            }

            // Adjust our operations for quick chip functions
            if (data.Lane.QuickChipData == null)
            {
                // Without quick-chip data the EMV completion step is removed, leaving ten
                // operations that end with delayed host processing and the response build.
                RemoveOperation(typeof(CompleteEmvTransactionOperation));
            }
            else
            {

                // PreRead keeps ten operations, swapping delayed host processing out and keeping
                // EMV completion. QuickChip keeps only four: initialize, transaction flow, delayed
                // host and response build. PostRead and any unlisted step also drop
                // CompleteEmvTransactionOperation.
                switch (data.Lane.QuickChipData.QuickChipStep)
                {
                    case QuickChipStep.PreRead:
                        RemoveOperation(typeof(DelayedHostProcessingOperation));
                        // Pre-read and quick-chip markers are copied only in their own steps, so
                        // every other step leaves IsPreRead and IsQuickChip at their DTO values.
                        data.IsPreRead = InitializationData.IsPreRead;
                        data.DisplayTransactionAmount = false;
                        break;
                    case QuickChipStep.QuickChip:
                        // Cashback is taken from the DTO's RequestedCashbackAmount, which this
                        // method does not set.
                        data.CashbackAmount = data.RequestedCashbackAmount;
                        data.EntryMode = InitializationData.EntryMode;
                        data.IsQuickChip = InitializationData.IsQuickChip;
                        RemoveOperation(typeof(ObtainCardDataOperation));
                        RemoveOperation(typeof(ProcessCardDataOperation));
                        RemoveOperation(typeof(GetPaymentTypeForRefundOperation));
                        RemoveOperation(typeof(EbtTypeOperation));
                        RemoveOperation(typeof(UserInteractionOperation));
                        RemoveOperation(typeof(PreHostProcessingOperation));
                        RemoveOperation(typeof(CompleteEmvTransactionOperation));
                        break;
                    case QuickChipStep.PostRead:
                        data.CashbackAmount = data.RequestedCashbackAmount;
                        data.EntryMode = InitializationData.EntryMode;
                        RemoveOperation(typeof(PreReadPostHostProcessingOperation));
                        RemoveOperation(typeof(CompleteEmvTransactionOperation));
                        break;
                    default:
                        // Any unlisted step behaves like a lane with no quick-chip data.
                        RemoveOperation(typeof(CompleteEmvTransactionOperation));
                        break;
                }
            }
        }

        /// <summary>
        /// Checks if the pipeline can run.
        /// </summary>
        protected override void CheckIfPipelineCanRun()
        {
            // Throw a missing configuration exception if the lane configuration is not found.
            if (InitializationData.Lane == null)
            {
                throw new MissingConfigurationException(ExceptionMessages.ContextConfigNull);
            }

            if (InitializationData.Transaction == null)
            {
                // Names the missing Transaction property. The initialization reads Transaction's
                // address, amounts and gift fields without checks, so this test must pass first.
                throw new PropertyNullException("Transaction", "Transaction section must be specified to process this transaction.");
            }
        }
    }
}
