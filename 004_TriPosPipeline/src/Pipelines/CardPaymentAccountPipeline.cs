using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// Represents a pipeline used to process card credit sale or authorization transactions.
    /// </summary>
    public class CardPaymentAccountPipeline : TransactionPipelineBase<CardPaymentAccountInitializeDto, CardPaymentAccountPipelineDto>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardPaymentAccountPipeline" /> class.
        /// </summary>
        public CardPaymentAccountPipeline()
        {
            // Add operations to the pipeline in an ordered process.
            OperationTypes.Add(typeof(InitializePipelineOperation));
            OperationTypes.Add(typeof(ObtainCardDataOperation));
            OperationTypes.Add(typeof(ProcessCardDataOperation));
            OperationTypes.Add(typeof(GetPaymentTypeForPaymentAccountOperation));
            OperationTypes.Add(typeof(CreateTransactionFlowOperation));
            OperationTypes.Add(typeof(UserInteractionOperation));
            OperationTypes.Add(typeof(PreHostProcessingOperation));
            OperationTypes.Add(typeof(HostProcessingOperation));
            OperationTypes.Add(typeof(PinPadPostHostProcessingOperation));
            OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
        }

        /// <summary>
        /// Initializes the pipeline data.
        /// </summary>
        /// <param name="data">The initialized pipeline data.</param>

        protected override void InitializePipelineData(CardPaymentAccountPipelineDto data)
        {
            // An empty or null PaymentAccountId creates a payment account. A supplied account
            // updates it.
            data.TransactionType = string.IsNullOrEmpty(InitializationData.PaymentAccountId) ? TransactionType.PaymentAccountCreate : TransactionType.UpdateToken;
            data.ApplicationSection = InitializationData.Application;
            data.Credentials = InitializationData.Credentials;
            data.Lane = InitializationData.Lane;
            data.Address = InitializationData.Transaction.Address;
            data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
            data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
            data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;

            // According to the TriPOS documentation, if account was provided in the request, the request should be treated as a card credit payment.
            data.OriginalAmount = InitializationData.Transaction.TransactionAmount == 0.00m ? 0.01m : InitializationData.Transaction.TransactionAmount;

            data.TransactionId = InitializationData.Transaction.TransactionId;
            data.ConvenienceFeeAmount = InitializationData.ConvenienceFeeAmount;
            data.Healthcare = InitializationData.Healthcare;
            data.RequestId = InitializationData.RequestId;
            data.PromptForSignature = InitializationData.PromptForSignature;
            data.Lodging = InitializationData.Lodging;
            data.CreditSaleSignatureThresholdAmount = InitializationData.Lane.Config.Transaction.CreditSaleSignatureThresholdAmount;
            data.AllowPartialApprovals = InitializationData.AllowPartialApprovals;
            data.ClerkNumber = InitializationData.ClerkNumber;
            data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
            data.RecurringPaymentType = InitializationData.RecurringPaymentType;
            data.SubmissionType = InitializationData.SubmissionType;
            data.NetworkTransactionID = InitializationData.NetworkTransactionID;
            // The sales tax comes from the top-level initialization data, not from the Transaction
            // section used by the force and refund pipelines.
            data.SalesTaxAmount = InitializationData.SalesTaxAmount;
            data.ShiftId = InitializationData.ShiftId;
            data.TicketNumber = InitializationData.TicketNumber;
            data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;

            // For pay-in-store wallet scenarios and in-app wallet scenarios,
            // wallet data is provided in a PaymentAccount.  In these cases,
            // the wallet data needs to be passed down to the Mall so we capture it during
            // Initialize in InitializeCreditTransactionService.cs, save it in our pipeline
            // DTO, and look for it in TerminalService.ProcessCreditTransactionData.
            data.PaymentAccount = new PaymentAccountProperties { PaymentAccountId = InitializationData.PaymentAccountId, PaymentAccountReferenceNumber = InitializationData.PaymentAccountReferenceNumber };

            data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
            data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;
            data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;

            // The requested tip is carried only when the lane allows tips.
            if (InitializationData.Lane.Config.Transaction.IsTipAllowed)
            {
                data.TipAmount = InitializationData.Transaction.TipAmount;
            }

            // In cloud environments every entry method is allowed. Elsewhere
            // UnsupportedEntryMethods keeps its DTO default.
            if (EnvironmentUtility.IsCloud())
            {
                data.UnsupportedEntryMethods = CardDataEntryMethods.None;
            }

            // This property must be managed by the application so that when it is false 
            // the no card prompt is switched to a misread card prompt
            data.InvokeManualEntry = InitializationData.InvokeManualEntry;
        }

        /// <summary>
        /// Checks if the pipeline can run.
        /// </summary>
        protected override void CheckIfPipelineCanRun()
        {
            // Throw a missing configuration exception if the lane configuration is not found.
            if (InitializationData.Lane == null)
            {
                // This check has to pass before InitializePipelineData dereferences Lane and
                // Transaction.
                throw new MissingConfigurationException(ExceptionMessages.ContextConfigNull);
            }

            if (InitializationData.Transaction == null)
            {
                throw new PropertyNullException("Transaction", "Transaction section must be specified to process this transaction.");
            }
        }
    }
}
