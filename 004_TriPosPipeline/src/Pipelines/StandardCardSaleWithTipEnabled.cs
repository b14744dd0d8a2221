/*
 * Builds a card sale pipeline that also handles a tip. Its operation list is the standard sale's
 * list with a tip confirmation step added and the original amount confirmation moved to before the
 * card is read. InitializePipelineData copies the request from InitializationData into a
 * CardSaleTransactionPipelineDto, including the tip options and the transaction's tip amount. As
 * in the standard sale, a token provider is set only when a token type is requested, and the
 * dynamic currency conversion step is removed when the lane or request excludes it. This class
 * does not override CheckIfPipelineCanRun.
 */
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Pipelines
{
  public class StandardCardSaleWithTipEnabled : CardSalePipelineBase
  {
    /// <summary>
    /// The original amount and the tip are confirmed before ObtainCardDataOperation, so both are
    /// settled before card data is captured. The remaining steps keep the standard sale's order.
    /// </summary>
    public StandardCardSaleWithTipEnabled()
    {
      OperationTypes.Add(typeof(InitializePipelineOperation));
      OperationTypes.Add(typeof(ConfirmOriginalAmountOperation));
      OperationTypes.Add(typeof(StandardConfirmTipAmountOperation));
      OperationTypes.Add(typeof(ObtainCardDataOperation));
      OperationTypes.Add(typeof(ProcessCardDataOperation));
      OperationTypes.Add(typeof(GetPaymentTypeWhenHealthcareSaleOperation));
      OperationTypes.Add(typeof(EbtTypeOperation));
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
    /// Reads InitializationData.Transaction and InitializationData.Lane.Config directly, so both
    /// must be non-null when this runs.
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
      // TipOptions comes from the request's top level, while the tip amount is taken from its
      // Transaction section.
      data.TipOptions = InitializationData.TipOptions;
      data.TipAmount = InitializationData.Transaction.TipAmount;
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
      // Both signature status properties end up holding the same value, taken from the request's
      // SignatureStatusCodeDto.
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

      // A Token is built only for a requested type other than None, with the provider stored as
      // the enum's integer. With None, data.Token keeps whatever it already held.
      if (InitializationData.GetTokenType != Shared.Models.TransactionTokenTypeDto.None)
      {
        data.Token = new Shared.Common.Token();
        data.Token.TokenProvider = (int)InitializationData.GetTokenType;
      }

      // DCC is removed if the lane config disables it, if the action lowercases to "store", or if
      // the pin pad model lowercases to "s3000". For example, Action "STORE" becomes "store", so
      // the DCC operation is removed and DCCRequested becomes "Disabled".
      if (!InitializationData.Lane.Config.Transaction.IsDynamicCurrencyConversionEnabled ||
          InitializationData.Action.ToLower() == "store" || InitializationData.Lane.PinPad.Model.ToLower() == "s3000")
      {
        RemoveOperation(typeof(DynamicCurrencyConversionOperation));
        data.DCCRequested = DCCRequestStatus.Disabled.ToString();
      }
    }
  }
}
