/*
 * Builds the card sale pipeline: the constructor registers the operation types it runs, and
 * InitializePipelineData fills a CardSaleTransactionPipelineDto from the request held in
 * InitializationData. Most values are copied straight across, a few are read from the lane's
 * configuration, and two branches adjust the run. A token provider is recorded only when a token
 * type was asked for. The dynamic currency conversion step is dropped when the lane or request
 * rules it out. CheckIfPipelineCanRun rejects a request with no lane or no transaction section,
 * the two objects InitializePipelineData reads through without null checks.
 */
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines
{
  public class StandardCardSalePipeline : CardSalePipelineBase
  {
    /// <summary>
    /// The registration order puts card capture and processing before the amount confirmations, and
    /// leaves the host call and response building for the end. RemoveOperation in
    /// InitializePipelineData can later take types back out of this list for a given request.
    /// </summary>
    public StandardCardSalePipeline()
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
      OperationTypes.Add(typeof(StandardInitializeSignatureStatusOperation));
      OperationTypes.Add(typeof(DynamicCurrencyConversionOperation));
      OperationTypes.Add(typeof(StandardDelayedHostProcessingOperation));
      OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
    }

    /// <summary>
    /// Mostly a one-to-one copy from InitializationData onto the DTO that the operations share. It
    /// reads InitializationData.Transaction and InitializationData.Lane.Config without null checks,
    /// so both must already be set.
    /// </summary>
    protected override void InitializePipelineData(CardSaleTransactionPipelineDto data)
    {
      data.TransactionType = TransactionType.CardSale;
      // Lane, credentials and the application section are assigned as references from
      // InitializationData, not rebuilt.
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
      data.Fleet = InitializationData.Fleet;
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
      data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;
      data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
      data.RecurringPaymentType = InitializationData.RecurringPaymentType;
      data.SubmissionType = InitializationData.SubmissionType;
      data.NetworkTransactionID = InitializationData.NetworkTransactionID;
      data.EbtType = InitializationData.EbtType;
      data.FoodStampAmount = InitializationData.FoodStampAmount;
      data.Action = InitializationData.Action;
      // These three values come from the lane's pin pad and application configuration rather than
      // from the request, so one lane gives the same values for every sale.
      data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
      data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
      data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;
      data.StoreCard = InitializationData.StoreCard;
      data.InvokeManualEntry = InitializationData.InvokeManualEntry;
      data.DisplayTransactionAmount = InitializationData.DisplayTransactionAmount;
      data.ClerkNumber = InitializationData.ClerkNumber;
      data.NonFinancialExpected = InitializationData.Transaction.NonFinancialExpected;
      data.EstimatedAmountIndicator = InitializationData.EstimatedAmountIndicator;
      data.CardData = InitializationData.CardData;
      data.CardPinData = InitializationData.CardPinData;
      data.PaymentType = InitializationData.PaymentType;
      data.PinBypassed = InitializationData.PinBypassed;
      data.PinVerified = InitializationData.PinVerified;
      data.SignatureData = InitializationData.SignatureData;
      // Both signature status properties end up holding the value supplied as
      // SignatureStatusCodeDto.
      data.SignatureStatusCode = InitializationData.SignatureStatusCodeDto;
      data.SignatureStatusCodeDto = data.SignatureStatusCode;
      data.EntryMode = InitializationData.EntryMode;
      data.EmvFallback = InitializationData.EmvFallback;
      data.IsHostOnline = InitializationData.IsHostOnline;
      data.AllowedPaymentTypes = InitializationData.AllowedPaymentTypes;
      data.GiftProgramType = InitializationData.GiftProgramType;
      data.GiftCardProgram = InitializationData.GiftCardProgram;
      data.PinlessPosConversionIndicator = InitializationData.PinlessPosConversionIndicator;
      data.IsDynamicCurrencyConversionEnabled =
        InitializationData.IsDynamicCurrencyConversionEnabled;
      data.RejectOfflineApproval = InitializationData.RejectOfflineApproval;

      // A Token object is created only when a token type other than None was requested, and the
      // provider is stored as that enum's integer value. Otherwise data.Token is left unchanged.
      if (InitializationData.GetTokenType != Shared.Models.TransactionTokenTypeDto.None)
      {
        data.Token = new Shared.Common.Token();
        data.Token.TokenProvider = (int) InitializationData.GetTokenType;
      }

      // DCC is dropped when any one of three conditions holds: the lane config has it turned off,
      // the action is "store" in any letter case (so "Store" matches), or the pin pad model is
      // "s3000" in any letter case. The check reads the lane config flag, not the copy of
      // IsDynamicCurrencyConversionEnabled stored on data above.
      if (!InitializationData.Lane.Config.Transaction.IsDynamicCurrencyConversionEnabled ||
          InitializationData.Action.ToLower() == "store" || InitializationData.Lane.PinPad.Model.ToLower() == "s3000")
      {
        RemoveOperation(typeof(DynamicCurrencyConversionOperation));
        // The DTO records the disabled state as the enum's name string, so later steps can tell
        // that DCC was turned off on purpose.
        data.DCCRequested = DCCRequestStatus.Disabled.ToString();
      }
    }

    /// <summary>
    /// Throws before any processing if the request has no lane or no transaction section.
    /// InitializePipelineData reads through both of these objects.
    /// </summary>
    protected override void CheckIfPipelineCanRun()
    {
      if (InitializationData.Lane == null)
      {
        throw new MissingConfigurationException(ExceptionMessages.ContextConfigNull);
      }

      // ReSharper disable once PossibleNullReferenceException
      if (InitializationData.Transaction == null)
      {
        // The first argument names the missing property, "Transaction", and the second is the
        // message reported to the caller.
        throw new PropertyNullException("Transaction", "Transaction section must be specified to process this transaction.");
      }
    }
  }
}
