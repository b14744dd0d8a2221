/*
 * Sets up the authorization-completion run. The constructor lists the operation types from
 * initialization through host processing and PIN pad post-host work to building the response.
 * InitializePipelineData copies the caller's request into a fresh
 * AuthorizationCompletionPipelineDto. CheckIfPipelineCanRun guards that copy: in
 * Pipeline.ExecuteAsync it runs first, then InitializePipelineData, then each registered operation
 * over the same DTO. Most fields come straight from the request's top level or its Transaction
 * section, while the bin file name, interactive mode and unattended flag come from the lane's
 * configuration.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines
{
    public class AuthorizationCompletionPipeline : TransactionPipelineBase<AuthorizationCompletionInitializeDto, AuthorizationCompletionPipelineDto>
    {
        public AuthorizationCompletionPipeline()
        {
            // OperationTypes is the inherited list created in Pipeline's constructor, and the
            // types are appended in this sequence; Pipeline.ExecuteAsync runs the separately
            // registered Operations list in its own order, not this list directly.
            OperationTypes.Add(typeof(InitializePipelineOperation));
            OperationTypes.Add(typeof(ObtainCardDataOperation));
            OperationTypes.Add(typeof(ProcessCardDataOperation));
            OperationTypes.Add(typeof(GetPaymentTypeForAuthorizationOperation));
            OperationTypes.Add(typeof(CheckCardTypeOperation));
            OperationTypes.Add(typeof(CreateTransactionFlowOperation));
            OperationTypes.Add(typeof(UserInteractionOperation));
            OperationTypes.Add(typeof(PreHostProcessingOperation));
            OperationTypes.Add(typeof(HostProcessingOperation));
            OperationTypes.Add(typeof(PinPadPostHostProcessingOperation));
            OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
        }

        protected override void InitializePipelineData(AuthorizationCompletionPipelineDto data)
        {
            // The completion is sent as a Capture of the earlier authorization's transaction,
            // with its approval number and reference.
            data.TransactionType = TransactionType.Capture;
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
            data.Healthcare = InitializationData.Healthcare;
            data.RequestId = InitializationData.RequestId;
            data.PromptForSignature = InitializationData.PromptForSignature;
            data.Lodging = InitializationData.Lodging;
            data.AutoRental = InitializationData.AutoRental;
            data.AllowPartialApprovals = InitializationData.AllowPartialApprovals;
            data.MarketCode = InitializationData.MarketCode;
            // Lane.Config is dereferenced without a null check, relying on CheckIfPipelineCanRun
            // having already rejected a null Lane; a null Config or a null section under it would
            // still throw here.
            data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
            data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;
            data.PaymentAccount = InitializationData.PaymentAccount;
            data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;
            data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
            data.RecurringPaymentType = InitializationData.RecurringPaymentType;
            data.SubmissionType = InitializationData.SubmissionType;
            data.NetworkTransactionID = InitializationData.NetworkTransactionID;
            data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
            // The tip is copied only when the lane allows tips; otherwise TipAmount stays as the
            // new DTO initializes it, even if the request carried one.
            if (InitializationData.Lane.Config.Transaction.IsTipAllowed)
            {
                data.TipAmount = InitializationData.Transaction.TipAmount;
            }
            data.ClerkNumber = InitializationData.ClerkNumber;
            data.ShiftId = InitializationData.ShiftId;
            data.TicketNumber = InitializationData.TicketNumber;
            // Stored as the enum member's name string, not as the enum value.
            data.DCCRequested = DCCRequestStatus.Offered.ToString();
        }

        /// <summary>
        /// Throws before any data is built: MissingConfigurationException for a null Lane, and
        /// PropertyNullException naming Transaction for a null Transaction section.
        /// </summary>
        protected override void CheckIfPipelineCanRun()
        {
            if (InitializationData.Lane == null)
            {
                throw new MissingConfigurationException(ExceptionMessages.ContextConfigNull);
            }
            if (InitializationData.Transaction == null)
            {
                throw new PropertyNullException("Transaction", "Transaction section must be specified to process this transaction.");
            }
        }
    }
}
