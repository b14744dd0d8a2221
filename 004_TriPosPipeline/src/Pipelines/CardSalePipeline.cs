/*
 * Builds the card sale workflow: seventeen operation types in a default order.
 * InitializePipelineData then fills the shared DTO from the sale request and edits that list.
 * Without an active quick chip flow, it only drops EMV completion and may move tip confirmation to
 * position 1. With one, the lane's quick chip step decides which operations stay. The Final step
 * also reorders them by position, putting transaction flow, user interaction and pre-host work
 * ahead of the amount confirmations. Only steps named in the switch change the list; any other
 * step runs all seventeen operations.
 */
using System;
using TriPos.Hosts.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// InitializePipelineData's parameter shows that CardSalePipelineBase fixes this pipeline's DTO
    /// as CardSaleTransactionPipelineDto.
    /// </summary>
    public class CardSalePipeline : CardSalePipelineBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CardSalePipeline()
        {
            //  This list enumerates all the steps we should take. The order here is important, as it sets the execution order of the pipeline.
            this.OperationTypes.Add(typeof(InitializePipelineOperation));
            // Positions matter to the MoveOperation calls below. In this default order, initialize
            // is 0, ObtainCardData 1, ConfirmTipAmount 6, CreateTransactionFlow 10 and
            // BuildTransactionProcessResponse 16.
            this.OperationTypes.Add(typeof(ObtainCardDataOperation));
            this.OperationTypes.Add(typeof(ProcessCardDataOperation));
            this.OperationTypes.Add(typeof(GetPaymentTypeWhenHealthcareSaleOperation));
            this.OperationTypes.Add(typeof(EbtTypeOperation));
            this.OperationTypes.Add(typeof(ConfirmOriginalAmountOperation));
            this.OperationTypes.Add(typeof(ConfirmTipAmountOperation));
            this.OperationTypes.Add(typeof(ConfirmConvenienceFeeAmountOperation));
            this.OperationTypes.Add(typeof(ConfirmCreditSurchargeAmountOperation));
            this.OperationTypes.Add(typeof(ConfirmTotalAmountOperation));
            this.OperationTypes.Add(typeof(CreateTransactionFlowOperation));
            this.OperationTypes.Add(typeof(UserInteractionOperation));
            this.OperationTypes.Add(typeof(PreHostProcessingOperation));
            this.OperationTypes.Add(typeof(InitializeSignatureStatusOperation));
            this.OperationTypes.Add(typeof(DelayedHostProcessingOperation));
            this.OperationTypes.Add(typeof(CompleteEmvTransactionOperation));
            this.OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
        }

        /// <summary>
        /// Initialize data manually until all the logic is refactored out to Operation classes
        /// </summary>
        protected override void InitializePipelineData(CardSaleTransactionPipelineDto data)
        {
            //  Pass through for anything not mapped further down
            data.TransactionType = TransactionType.CardSale;
            data.ApplicationSection = InitializationData.Application;
            data.Credentials = InitializationData.Credentials;
            data.Lane = InitializationData.Lane;
            data.Address = InitializationData.Transaction.Address;
            data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
            data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
            data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;
            data.SalesTaxAmount = InitializationData.Transaction.SalesTaxAmount;
            // Unlike authorization, a zero amount is copied as is, with no quick chip adjustment.
            data.OriginalAmount = InitializationData.Transaction.TransactionAmount;
            data.TransactionId = InitializationData.Transaction.TransactionId;
            data.ConvenienceFeeAmount = InitializationData.ConvenienceFeeAmount;
            data.CreditSurchargeAmount = InitializationData.CreditSurchargeAmount;
            data.Healthcare = InitializationData.Healthcare;
            data.Fleet = InitializationData.Fleet;
            data.RequestId = InitializationData.RequestId;
            data.PromptForSignature = InitializationData.PromptForSignature;
            data.Lodging = InitializationData.Lodging;
            data.AutoRental = InitializationData.AutoRental;
            // The signature threshold and the tip options come from the request, where
            // authorization and return read tip permission from the lane configuration.
            data.CreditSaleSignatureThresholdAmount = InitializationData.CreditSaleSignatureThresholdAmount;
            data.AllowPartialApprovals = InitializationData.AllowPartialApprovals;
            data.MarketCode = InitializationData.MarketCode;
            data.ShiftId = InitializationData.ShiftId;
            data.TicketNumber = InitializationData.TicketNumber;
            data.AllowDebit = InitializationData.AllowDebit;
            data.ConfirmOriginalAmount = InitializationData.ConfirmOriginalAmount;
            data.CashbackOptions = InitializationData.CashbackOptions;
            data.RequestedCashbackAmount = InitializationData.RequestedCashbackAmount;
            data.EstimatedAmountIndicator = InitializationData.EstimatedAmountIndicator;
            data.AllowEbtFoodStamp = InitializationData.AllowEbtFoodStamp;
            data.AllowEbtCashBenefit = InitializationData.AllowEbtCashBenefit;
            data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;
            data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
            data.RecurringPaymentType = InitializationData.RecurringPaymentType;
            data.SubmissionType = InitializationData.SubmissionType;
            data.NetworkTransactionID = InitializationData.NetworkTransactionID;
            data.EbtType = InitializationData.EbtType;
            data.FoodStampAmount = InitializationData.FoodStampAmount;
            data.PinlessPosConversionIndicator = InitializationData.PinlessPosConversionIndicator;
            data.Action = InitializationData.Action;
            data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
            // BinFileName, IsPinPadInteractiveMode and IsUnattended are read from the lane
            // configuration, just above and below this line.
            data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
            data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;
            data.TipOptions = InitializationData.TipOptions;

            // The tip is copied only when the request's TipOptions allow tips; otherwise TipAmount
            // keeps the DTO's default.
            if (InitializationData.TipOptions.IsTipAllowed)
            {
                data.TipAmount = InitializationData.Transaction.TipAmount;
            }

            data.StoreCard = InitializationData.StoreCard;
            data.InvokeManualEntry = InitializationData.InvokeManualEntry;
            data.DisplayTransactionAmount = InitializationData.DisplayTransactionAmount;
            data.ClerkNumber = InitializationData.ClerkNumber;
            data.NonFinancialExpected = InitializationData.Transaction.NonFinancialExpected;

            //  Initialize data pulled from tran context
            data.CardData = InitializationData.CardData;
            data.CardPinData = InitializationData.CardPinData;
            data.PaymentType = InitializationData.PaymentType;
            data.PinBypassed = InitializationData.PinBypassed;
            data.PinVerified = InitializationData.PinVerified;
            data.SignatureData = InitializationData.SignatureData;
            data.SignatureStatusCode = InitializationData.SignatureStatusCodeDto;
            // Both DTO signature status properties end up holding the request's
            // SignatureStatusCodeDto.
            data.SignatureStatusCodeDto = data.SignatureStatusCode;
            data.EntryMode = InitializationData.EntryMode;
            data.EmvFallback = InitializationData.EmvFallback;
            // Host-online state, allowed payment types and gift program values are passed through
            // for the later operations.
            data.IsHostOnline = InitializationData.IsHostOnline;
            data.AllowedPaymentTypes = InitializationData.AllowedPaymentTypes;
            data.GiftProgramType = InitializationData.GiftProgramType;
            data.GiftCardProgram = InitializationData.GiftCardProgram;

            // A token is requested only for a token type other than None; TokenProvider stores
            // that enum's integer value.
            if (InitializationData.GetTokenType != TransactionTokenTypeDto.None)
            {
                data.Token = new Shared.Common.Token();
                data.Token.TokenProvider = (int)InitializationData.GetTokenType;
            }

            // This is the non-quick-chip path. It is taken when QuickChipData is null, and also
            // when it exists but PreRead, QuickChip and IsQuickChipEnabledInConfig are all false.
            if (data.Lane.QuickChipData == null ||
                (!data.Lane.QuickChipData.PreRead && !data.Lane.QuickChipData.QuickChip && !data.Lane.QuickChipData.IsQuickChipEnabledInConfig))
            {
                // Index 1 is right after InitializePipelineOperation, so when contactless EMV
                // entry is allowed, tip confirmation is placed ahead of ObtainCardDataOperation.
                if(data.Lane.Config.PinPad.IsContactlessEmvEntryAllowed)
                {
                    MoveOperation(1, typeof(ConfirmTipAmountOperation));
                }

                // Returning here skips the switch, so IsPreRead, IsQuickChip and CashbackAmount
                // are not set by this method.
                RemoveOperation(typeof(CompleteEmvTransactionOperation));
                return;
            }

            // The switch has no default. A step other than the three named keeps all seventeen
            // operations, including CompleteEmvTransactionOperation.
            switch (data.Lane.QuickChipData.QuickChipStep)
            {
                case QuickChipStep.PreRead:

                    // The pre-read step only reads the card, so every amount confirmation and the
                    // host steps are deferred.
                    RemoveOperation(typeof(ConfirmOriginalAmountOperation));
                    RemoveOperation(typeof(ConfirmTipAmountOperation));
                    RemoveOperation(typeof(ConfirmConvenienceFeeAmountOperation));
                    RemoveOperation(typeof(ConfirmCreditSurchargeAmountOperation));
                    RemoveOperation(typeof(ConfirmTotalAmountOperation));

                    RemoveOperation(typeof(InitializeSignatureStatusOperation));
                    RemoveOperation(typeof(DelayedHostProcessingOperation));

                    //  This is only telling us if quick chip is allowed on the terminal through Prism Tables,
                    //  but we do not want to run the whole flow quick-chip style initially, so don't say it
                    //  is quick chip until we've done a pre-read and obtained card data

                    data.IsPreRead = InitializationData.IsPreRead;
                    // This overrides the DisplayTransactionAmount copied from the request above,
                    // for the pre-read step only.
                    data.DisplayTransactionAmount = false;

                    break;

                // The card was read in the pre-read run, so this run keeps initialize, the five
                // amount confirmations, transaction flow, signature status, delayed host
                // processing and response building.
                case QuickChipStep.Tokenization:

                    data.EntryMode = InitializationData.EntryMode;
                    data.IsQuickChip = InitializationData.IsQuickChip;
                    // Cashback comes from the lane's quick chip data, while the authorization
                    // pipeline uses RequestedCashbackAmount.
                    data.CashbackAmount = data.Lane.QuickChipData.CashBackAmount;
                    data.IsQuickChip = InitializationData.IsQuickChip;

                    RemoveOperation(typeof(ObtainCardDataOperation));
                    RemoveOperation(typeof(ProcessCardDataOperation));
                    RemoveOperation(typeof(GetPaymentTypeWhenHealthcareSaleOperation));
                    RemoveOperation(typeof(EbtTypeOperation));
                    RemoveOperation(typeof(UserInteractionOperation));
                    RemoveOperation(typeof(PreHostProcessingOperation));
                    RemoveOperation(typeof(CompleteEmvTransactionOperation));

                    break;

                // Two removals leave fifteen entries, so the indices 4 through 13 below refer to
                // that shortened list, with BuildTransactionProcessResponse last at 14.
                case QuickChipStep.Final:

                    RemoveOperation(typeof(CompleteEmvTransactionOperation));

                    RemoveOperation(typeof(InitializeSignatureStatusOperation));

                    // Applied in turn, these calls lay out positions 4 to 13 as transaction flow,
                    // EBT type, user interaction, pre-host processing, the five amount
                    // confirmations and delayed host processing. That puts the confirmations after
                    // pre-host work instead of before transaction flow as in the constructor.
                    MoveOperation(4, typeof(CreateTransactionFlowOperation));
                    MoveOperation(5, typeof(EbtTypeOperation));
                    MoveOperation(6, typeof(UserInteractionOperation));
                    MoveOperation(7, typeof(PreHostProcessingOperation));
                    MoveOperation(8, typeof(ConfirmOriginalAmountOperation));
                    MoveOperation(9, typeof(ConfirmTipAmountOperation));
                    MoveOperation(10, typeof(ConfirmConvenienceFeeAmountOperation));
                    MoveOperation(11, typeof(ConfirmCreditSurchargeAmountOperation));
                    MoveOperation(12, typeof(ConfirmTotalAmountOperation));

                    MoveOperation(13, typeof(DelayedHostProcessingOperation));

                    // This runs after the reordering, so with contactless EMV entry allowed, tip
                    // confirmation moves again from index 9 to index 1, ahead of the card read.
                    if (data.Lane.Config.PinPad.IsContactlessEmvEntryAllowed)
                    {
                        MoveOperation(1, typeof(ConfirmTipAmountOperation));
                    }

                    break;
            }
        }
    }
}
