/*
 * Builds a card sale pipeline that can run a Quick Chip flow. It registers the standard sale
 * operations plus ZIP code, PIN, debit-to-credit check and EMV completion steps.
 * InitializePipelineData copies the request from InitializationData into a
 * CardSaleTransactionPipelineDto, sets a token provider when one is requested, and drops dynamic
 * currency conversion under the same conditions as the standard sale. It then trims the operation
 * list according to the lane's QuickChipStep. PreRead keeps card reading and EMV completion but
 * drops the amount, user, PIN and host steps. ForceOnline skips card reading and uses card details
 * already supplied in the request.
 */
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Pipelines
{
  public class StandardPRQCCardSalePipeline : CardSalePipelineBase
  {
    /// <summary>
    /// Compared with the standard sale, this list adds the ZIP code, PIN and debit-to-credit steps
    /// after pre-host processing, and adds CompleteEmvTransactionOperation after the delayed host
    /// call. The switch at the end of InitializePipelineData prunes this list for each Quick Chip
    /// step.
    /// </summary>
    public StandardPRQCCardSalePipeline()
    {
      OperationTypes.Add(typeof(InitializePipelineOperation));
      OperationTypes.Add(typeof(ObtainCardDataOperation));
      OperationTypes.Add(typeof(ProcessCardDataOperation));
      OperationTypes.Add(typeof(GetPaymentTypeWhenHealthcareSaleOperation));
      OperationTypes.Add(typeof(EbtTypeOperation));
      OperationTypes.Add(typeof(ConfirmOriginalAmountOperation));
      OperationTypes.Add(typeof(ConfirmConvenienceFeeAmountOperation));
      OperationTypes.Add(typeof(ConfirmCreditSurchargeAmountOperation));
      OperationTypes.Add(typeof(CreateTransactionFlowOperation));
      OperationTypes.Add(typeof(StandardUserInteractionOperation));
      OperationTypes.Add(typeof(ConfirmTotalAmountOperation));
      OperationTypes.Add(typeof(StandardPreHostProcessingOperation));
      OperationTypes.Add(typeof(StandardZipCodeOperation));
      OperationTypes.Add(typeof(StandardPinOperation));
      OperationTypes.Add(typeof(StandardCheckIfDebitShouldBeConvertedToCreditOperation));
      OperationTypes.Add(typeof(StandardInitializeSignatureStatusOperation));
      OperationTypes.Add(typeof(DynamicCurrencyConversionOperation));
      OperationTypes.Add(typeof(StandardDelayedHostProcessingOperation));
      OperationTypes.Add(typeof(CompleteEmvTransactionOperation));
      OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
    }

    /// <summary>
    /// Relies on InitializationData.Transaction, Lane.Config and Lane.QuickChipData all being
    /// non-null, since each is read without a check.
    /// </summary>
    protected override void InitializePipelineData(CardSaleTransactionPipelineDto data)
    {
      data.TransactionType = TransactionType.CardSale;
      data.ApplicationSection = InitializationData.Application;
      data.Credentials = InitializationData.Credentials;
      data.Lane = InitializationData.Lane;
      data.Address = InitializationData.Transaction.Address;
      data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
      data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
      data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;
      data.SalesTaxAmount = InitializationData.Transaction.SalesTaxAmount;
      data.OriginalAmount = InitializationData.Transaction.TransactionAmount;
      data.TransactionId = InitializationData.Transaction.TransactionId;
      data.ConvenienceFeeAmount = InitializationData.ConvenienceFeeAmount;
      data.CreditSurchargeAmount = InitializationData.CreditSurchargeAmount;
      data.Healthcare = InitializationData.Healthcare;
      data.RequestId = InitializationData.RequestId;
      data.PromptForSignature = InitializationData.PromptForSignature;
      data.Lodging = InitializationData.Lodging;
      data.AutoRental = InitializationData.AutoRental;
      data.CreditSaleSignatureThresholdAmount = InitializationData.CreditSaleSignatureThresholdAmount;
      data.AllowPartialApprovals = InitializationData.AllowPartialApprovals;
      data.MarketCode = InitializationData.MarketCode;
      data.ShiftId = InitializationData.ShiftId;
      data.TicketNumber = InitializationData.TicketNumber;
      data.AllowDebit = InitializationData.AllowDebit;
      data.ConfirmOriginalAmount = InitializationData.ConfirmOriginalAmount;
      data.CashbackOptions = InitializationData.CashbackOptions;
      data.RequestedCashbackAmount = InitializationData.RequestedCashbackAmount;
      data.AllowEbtFoodStamp = InitializationData.AllowEbtFoodStamp;
      data.AllowEbtCashBenefit = InitializationData.AllowEbtCashBenefit;
      data.EstimatedAmountIndicator = InitializationData.EstimatedAmountIndicator;
      data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;
      data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
      data.RecurringPaymentType = InitializationData.RecurringPaymentType;
      data.SubmissionType = InitializationData.SubmissionType;
      data.NetworkTransactionID = InitializationData.NetworkTransactionID;
      data.EbtType = InitializationData.EbtType;
      data.FoodStampAmount = InitializationData.FoodStampAmount;
      data.Action = InitializationData.Action;
      data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
      data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
      data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;
      data.StoreCard = InitializationData.StoreCard;
      data.InvokeManualEntry = InitializationData.InvokeManualEntry;
      data.DisplayTransactionAmount = InitializationData.DisplayTransactionAmount;
      data.ClerkNumber = InitializationData.ClerkNumber;
      data.NonFinancialExpected = InitializationData.Transaction.NonFinancialExpected;
      data.CardData = InitializationData.CardData;
      data.CardPinData = InitializationData.CardPinData;
      data.PaymentType = InitializationData.PaymentType;
      data.PinBypassed = InitializationData.PinBypassed;
      data.PinVerified = InitializationData.PinVerified;
      data.SignatureData = InitializationData.SignatureData;
      data.SignatureStatusCode = InitializationData.SignatureStatusCodeDto;
      // Both signature status properties end up holding the SignatureStatusCodeDto supplied in the
      // request.
      data.SignatureStatusCodeDto = data.SignatureStatusCode;
      data.EntryMode = InitializationData.EntryMode;
      data.EmvFallback = InitializationData.EmvFallback;
      data.IsHostOnline = InitializationData.IsHostOnline;
      data.AllowedPaymentTypes = InitializationData.AllowedPaymentTypes;
      data.GiftProgramType = InitializationData.GiftProgramType;
      data.GiftCardProgram = InitializationData.GiftCardProgram;
      data.PinlessPosConversionIndicator = InitializationData.PinlessPosConversionIndicator;
      data.Fleet = InitializationData.Fleet;
      data.RejectOfflineApproval = InitializationData.RejectOfflineApproval;

      // The provider is stored as the integer value of the requested token type, and only when
      // that type is not None.
      if (InitializationData.GetTokenType != Shared.Models.TransactionTokenTypeDto.None)
      {
        data.Token = new Shared.Common.Token();
        data.Token.TokenProvider = (int)InitializationData.GetTokenType;
      }

      // Any one of three conditions drops DCC: the lane config disables it, the action is "store"
      // in any case, or the pin pad model is "s3000" in any case.
      if (!InitializationData.Lane.Config.Transaction.IsDynamicCurrencyConversionEnabled ||
          InitializationData.Action.ToLower() == "store" || InitializationData.Lane.PinPad.Model.ToLower() == "s3000")
      {
        RemoveOperation(typeof(DynamicCurrencyConversionOperation));
        data.DCCRequested = DCCRequestStatus.Disabled.ToString();
      }

      // The step is read from data.Lane, which was assigned from InitializationData.Lane above. A
      // step that matches neither case leaves the full operation list in place, apart from any DCC
      // removal.
      switch (data.Lane.QuickChipData.QuickChipStep)
      {
        // Of the 20 registered operations, 10 remain: initialize, obtain and process card data,
        // healthcare payment type, EBT type, transaction flow creation, pre-host processing,
        // signature status, EMV completion and response building. No amount is confirmed, no PIN
        // or ZIP is taken, and no host call is made.
        case QuickChipStep.PreRead:
          RemoveOperation(typeof(ConfirmOriginalAmountOperation));
          RemoveOperation(typeof(ConfirmConvenienceFeeAmountOperation));
          RemoveOperation(typeof(ConfirmCreditSurchargeAmountOperation));
          RemoveOperation(typeof(ConfirmTotalAmountOperation));
          RemoveOperation(typeof(StandardDelayedHostProcessingOperation));
          RemoveOperation(typeof(StandardUserInteractionOperation));
          RemoveOperation(typeof(StandardZipCodeOperation));
          RemoveOperation(typeof(StandardPinOperation));
          RemoveOperation(typeof(StandardCheckIfDebitShouldBeConvertedToCreditOperation));
          // The DCC operation is removed here regardless of the check above.
          RemoveOperation(typeof(DynamicCurrencyConversionOperation));
          // Sets the pre-read flag from the request and turns off DisplayTransactionAmount,
          // overriding the value copied earlier.
          data.IsPreRead = InitializationData.IsPreRead;
          data.DisplayTransactionAmount = false;
          break;
        // The card has already been read, so the card reading and processing steps, pre-host
        // processing and EMV completion are removed. The confirmations, PIN, ZIP and delayed host
        // processing stay.
        case QuickChipStep.ForceOnline:
          data.EntryMode = InitializationData.EntryMode;
          data.IsQuickChip = InitializationData.IsQuickChip;
          // The cashback amount is taken from the lane's Quick Chip data, not from the request's
          // RequestedCashbackAmount.
          data.CashbackAmount = data.Lane.QuickChipData.CashBackAmount;
          data.IsQuickChip = InitializationData.IsQuickChip;
          RemoveOperation(typeof(ObtainCardDataOperation));
          RemoveOperation(typeof(ProcessCardDataOperation));
          RemoveOperation(typeof(GetPaymentTypeWhenHealthcareSaleOperation));
          RemoveOperation(typeof(EbtTypeOperation));
          RemoveOperation(typeof(StandardPreHostProcessingOperation));
          RemoveOperation(typeof(CompleteEmvTransactionOperation));
          break;
      }
    }
  }
}
