/*
 * Builds a tip-enabled card sale pipeline as an ordered list of operation types, then fills the
 * transaction DTO that those operations share. Unlike StandardStandaloneQCCardSalePipeline, it
 * confirms the original amount and the tip before card data is obtained, and its DTO also gets tip
 * options and the tip amount. InitializePipelineData copies request, lane and earlier card, PIN
 * and signature values from InitializationData. It creates a token holder when a token type is
 * requested, and drops the currency conversion step when that step cannot apply.
 */
using System.Diagnostics.CodeAnalysis;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;

namespace TriPos.Pipeline.Pipelines
{
	/// <summary>
	/// Tells code coverage tools to leave this class out of their reports.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class StandardStandaloneQCTipCardSalePipeline : CardSalePipelineBase
	{
		/// <summary>
		/// Operation types are appended in the order written; moving an Add call changes the order
		/// held in the inherited OperationTypes list.
		/// </summary>
		public StandardStandaloneQCTipCardSalePipeline()
		{
			OperationTypes.Add(typeof(InitializePipelineOperation));
			OperationTypes.Add(typeof(ConfirmOriginalAmountOperation));
			// Tip confirmation sits directly after original amount confirmation and ahead of
			// ObtainCardDataOperation, so both amount steps come before any card step in the list.
			OperationTypes.Add(typeof(StandardConfirmTipAmountOperation));
			OperationTypes.Add(typeof(ObtainCardDataOperation));
			OperationTypes.Add(typeof(ProcessCardDataOperation));
            OperationTypes.Add(typeof(GetPaymentTypeWhenHealthcareSaleOperation));
            // EbtTypeOperation is listed before CreateTransactionFlowOperation here, the reverse
            // of the plain sale pipeline's order.
            OperationTypes.Add(typeof(EbtTypeOperation));
			OperationTypes.Add(typeof(CreateTransactionFlowOperation));
			OperationTypes.Add(typeof(StandardPreHostProcessingOperation));
			OperationTypes.Add(typeof(ConfirmConvenienceFeeAmountOperation));
			OperationTypes.Add(typeof(ConfirmCreditSurchargeAmountOperation));// Credit_Surchage
			OperationTypes.Add(typeof(StandardUserInteractionOperation));
			OperationTypes.Add(typeof(ConfirmTotalAmountOperation));
			OperationTypes.Add(typeof(StandardZipCodeOperation));
            OperationTypes.Add(typeof(StandardPinOperation));
			OperationTypes.Add(typeof(StandardCheckIfDebitShouldBeConvertedToCreditOperation));
		    OperationTypes.Add(typeof(StandardInitializeSignatureStatusOperation));
			OperationTypes.Add(typeof(DynamicCurrencyConversionOperation));
            OperationTypes.Add(typeof(StandardDelayedHostProcessingOperation));			
			OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
		}

		/// <summary>
		/// Called on an instance whose operation list the constructor has already built, so
		/// RemoveOperation below prunes only this instance's list. Reads through Transaction,
		/// Lane.Config.PinPad and Lane.Config.Application need those objects to be non-null, or the
		/// property access throws NullReferenceException.
		/// </summary>
		protected override void InitializePipelineData(CardSaleTransactionPipelineDto data)
		{
			// Sale is set unconditionally, even though this pipeline also handles a tip.
			data.TransactionType = Shared.Common.TransactionType.Sale;
			data.ApplicationSection = InitializationData.Application;
			data.Credentials = InitializationData.Credentials;
			data.Lane = InitializationData.Lane;
			data.Address = InitializationData.Transaction.Address;
			data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
			data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
			data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;
			data.SalesTaxAmount = InitializationData.Transaction.SalesTaxAmount;
			// The request's TransactionAmount is stored under the name OriginalAmount, and the tip
			// is kept apart in TipAmount below.
			data.OriginalAmount = InitializationData.Transaction.TransactionAmount;
			data.TransactionId = InitializationData.Transaction.TransactionId;
            data.ConvenienceFeeAmount = InitializationData.ConvenienceFeeAmount;
			data.CreditSurchargeAmount = InitializationData.CreditSurchargeAmount; //Credit_Surchage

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
			// These three values come from the lane's configuration rather than the request.
			data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
			data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
			data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;
			// Tip options come from the top level of InitializationData, while the tip amount
			// comes from its Transaction object.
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
            // SignatureStatusCode is read from the source's SignatureStatusCodeDto property, and
            // the next line copies it back into data.SignatureStatusCodeDto so both properties on
            // data hold the same value.
            data.SignatureStatusCode = InitializationData.SignatureStatusCodeDto;
            data.SignatureStatusCodeDto = data.SignatureStatusCode;
			data.EntryMode = InitializationData.EntryMode;
			data.EmvFallback = InitializationData.EmvFallback;
			data.IsHostOnline = InitializationData.IsHostOnline;
			data.AllowedPaymentTypes = InitializationData.AllowedPaymentTypes;
			data.GiftProgramType = InitializationData.GiftProgramType;
			data.GiftCardProgram = InitializationData.GiftCardProgram;
			data.PinlessPosConversionIndicator = InitializationData.PinlessPosConversionIndicator;
            data.Fleet = InitializationData.Fleet;
			data.RejectOfflineApproval = InitializationData.RejectOfflineApproval; //Reject qualification logic

			// A Token object is created only for a token type other than None, and it stores the
			// enum's integer value as TokenProvider; with None, data.Token is not assigned here.
			if (InitializationData.GetTokenType != Shared.Models.TransactionTokenTypeDto.None)
			{
				data.Token = new Shared.Common.Token();
				data.Token.TokenProvider = (int)InitializationData.GetTokenType;
			}

			//if the dcc config is OFF, remove dcc operation from pipeline and add DCC Default value, as DCC not requested.
			if (InitializationData.Lane.Config.Transaction.IsDynamicCurrencyConversionEnabled == false || InitializationData.Action.ToLower() == "store" || InitializationData.Lane.PinPad.Model.ToLower() == "s3000")
			{
				// Reached when currency conversion is disabled for the lane, when Action is store
				// in any letter case, or when the pin pad model is s3000 in any letter case. For
				// example, a Model of S3000 lowercases to s3000 and removes the step. Action and
				// Model must be non-null for ToLower.
				RemoveOperation(typeof(DynamicCurrencyConversionOperation));
				// DCCRequested is set to the NotRequested name as a string, so the DTO records
				// that conversion was not requested once the operation is gone.
				data.DCCRequested = Shared.Common.DCCRequestStatus.NotRequested.ToString();
			}
		}
	}
}
