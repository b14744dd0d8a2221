/*
 * Builds the card-present return workflow: eight operation types run in the order added, fed by a
 * DTO filled from the return request. Unlike the authorization and sale pipelines,
 * InitializePipelineData here removes and reorders nothing and has no quick chip branch, so every
 * return runs the whole list. HostProcessingOperation and PinPadPostHostProcessingOperation follow
 * pre-host work directly. CheckIfPipelineCanRun rejects a request lacking the Lane or Transaction
 * section that the copying code reads.
 */
using System;
using TriPos.Hosts.Common;
using TriPos.PinPads;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// Pipeline class to run transaction workflow for Return Constants.PaymentType.CardPresent
    /// </summary>
    public class CardReturnPipeline : TransactionPipelineBase<CardReturnInitializeDto, CardReturnPipelineDto>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CardReturnPipeline()
        {
            //  This list enumerates all the steps we should take. The order here is important, as it sets the execution order of the pipeline.
            this.OperationTypes.Add(typeof(InitializePipelineOperation));
            // No card-read operations are listed, so payment type selection follows initialization
            // directly.
            this.OperationTypes.Add(typeof(GetPaymentTypeForReturnOperation));
            this.OperationTypes.Add(typeof(CreateTransactionFlowOperation));
            this.OperationTypes.Add(typeof(UserInteractionOperation));
            this.OperationTypes.Add(typeof(PreHostProcessingOperation));
            // This list uses HostProcessingOperation plus a post-host pin pad step, where the
            // authorization and sale lists use DelayedHostProcessingOperation.
            this.OperationTypes.Add(typeof(HostProcessingOperation));
            this.OperationTypes.Add(typeof(PinPadPostHostProcessingOperation));
            this.OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
        }

        /// <summary>
        /// Initialize data manually until all the logic is refactored out to Operation classes
        /// </summary>
        protected override void InitializePipelineData(CardReturnPipelineDto data)
        {
            //  Pass through for anything not mapped further down
            data.TransactionType = TransactionType.Return;
            // PaymentType is seeded from the request before GetPaymentTypeForReturnOperation runs.
            data.PaymentType = InitializationData.PaymentType;
            data.ApplicationSection = InitializationData.Application;
            data.Credentials = InitializationData.Credentials;
            data.Lane = InitializationData.Lane;
            data.Address = InitializationData.Transaction.Address;
            data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
            data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
            data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;
            data.SalesTaxAmount = InitializationData.Transaction.SalesTaxAmount;
            // The amount is copied unchanged; there is no zero-amount adjustment here.
            data.OriginalAmount = InitializationData.Transaction.TransactionAmount;
            data.TransactionId = InitializationData.Transaction.TransactionId;
            data.RequestId = InitializationData.RequestId;
            data.PromptForSignature = InitializationData.PromptForSignature;
            // The signature threshold comes from the lane's transaction configuration, whereas the
            // sale pipeline takes it from the request.
            data.CreditSaleSignatureThresholdAmount = InitializationData.Lane.Config.Transaction.CreditSaleSignatureThresholdAmount;
            data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;
            data.AllowPartialApprovals = InitializationData.AllowPartialApprovals;
            data.TicketNumber = InitializationData.TicketNumber;
            data.ShiftId = InitializationData.ShiftId;
            data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
            data.Lodging = InitializationData.Lodging;
            data.AutoRental = InitializationData.AutoRental;
            data.RecurringPaymentType = InitializationData.RecurringPaymentType;
            data.SubmissionType = InitializationData.SubmissionType;
            data.NetworkTransactionID = InitializationData.NetworkTransactionID;
            data.MarketCode = InitializationData.MarketCode;
            data.ClerkNumber = InitializationData.ClerkNumber;
            data.Fleet = InitializationData.Fleet;
            data.Action = InitializationData.Action;
            // Interactive mode comes from the lane's pin pad configuration, not from the request.
            data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;

            // The tip is copied only when the lane configuration allows tips; otherwise TipAmount
            // keeps the DTO's default.
            if (InitializationData.Lane.Config.Transaction.IsTipAllowed)
            {
                data.TipAmount = InitializationData.Transaction.TipAmount;
            }

            // Store-card and gift program values are passed through for the later operations to
            // use.
            data.StoreCard = InitializationData.StoreCard;
            data.GiftProgramType = InitializationData.GiftProgramType;
            data.GiftCardProgram = InitializationData.GiftCardProgram;
        }

        /// <summary>
        /// Lane is checked before Transaction, so a request missing both fails with the
        /// configuration exception.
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
