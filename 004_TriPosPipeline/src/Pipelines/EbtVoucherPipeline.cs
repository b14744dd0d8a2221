using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// Represents a pipeline used to process card EBT voucher transactions.
    /// </summary>
    public class EbtVoucherPipeline : TransactionPipelineBase<EbtVoucherInitializeDto, EbtVoucherPipelineDto>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EbtVoucherPipeline" /> class.
        /// </summary>
        public EbtVoucherPipeline()
        {
            // Add operations to the pipeline in an ordered process.
            OperationTypes.Add(typeof(InitializePipelineOperation));
            // Card data has to be read and processed before the payment type and EBT type can be
            // worked out from it.
            OperationTypes.Add(typeof(ObtainCardDataOperation));
            OperationTypes.Add(typeof(ProcessCardDataOperation));
            OperationTypes.Add(typeof(GetPaymentTypeForEbtVoucherOperation));
            OperationTypes.Add(typeof(EbtTypeOperation));
            // The transaction flow is built only after the EBT type is known, because the flow
            // depends on that selection.
            OperationTypes.Add(typeof(CreateTransactionFlowOperation));
            OperationTypes.Add(typeof(PreHostProcessingOperation));
            OperationTypes.Add(typeof(HostProcessingOperation));
            OperationTypes.Add(typeof(PinPadPostHostProcessingOperation));
            OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
        }

        /// <summary>
        /// Initializes the pipeline data.
        /// </summary>
        /// <param name="data">The initialized pipeline data.</param>
        protected override void InitializePipelineData(EbtVoucherPipelineDto data)
        {
            // Process any validation required for execution of the card payment account pipeline operations.
            data.TransactionType = TransactionType.EbtVoucher;
            // Lane, Transaction and Lane.Config are dereferenced here without null checks.
            // CheckIfPipelineCanRun has to reject a null Lane or Transaction before this runs.
            data.ApplicationSection = InitializationData.Application;
            data.Credentials = InitializationData.Credentials;
            data.Lane = InitializationData.Lane;
            data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
            data.EbtVoucherNumber = InitializationData.VoucherNumber;

            // Starts unset so that EbtTypeOperation, which runs later, makes the selection.
            data.EbtType = null;

            data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
            data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;
            data.TransactionAmount = InitializationData.Transaction.TransactionAmount;
            // No tip, cashback or fee is added for a voucher, so the original, transaction and
            // total amounts all start equal.
            data.OriginalAmount = InitializationData.Transaction.TransactionAmount;
            data.TotalAmount = InitializationData.Transaction.TransactionAmount;
            data.TransactionId = InitializationData.Transaction.TransactionId;
            data.RequestId = InitializationData.RequestId;
            data.ClerkNumber = InitializationData.ClerkNumber;
            data.TicketNumber = InitializationData.TicketNumber;
            data.CheckForDuplicateTransactions = InitializationData.CheckForDuplicateTransactions;
            data.MarketCode = InitializationData.MarketCode;
            data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
            data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
            data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;

            // This property must be managed by the application so that when it is false 
            // the no card prompt is switched to a misread card prompt
            data.InvokeManualEntry = true;
        }

        /// <summary>
        /// Checks if the pipeline can run.
        /// </summary>
        protected override void CheckIfPipelineCanRun()
        {
            // Throw a missing configuration exception if the lane configuration is not found.
            if (InitializationData.Lane == null)
            {
                // Both checks guard the direct dereferences made in InitializePipelineData.
                throw new MissingConfigurationException(ExceptionMessages.ContextConfigNull);
            }

            if (InitializationData.Transaction == null)
            {
                throw new PropertyNullException("Transaction", "Transaction section must be specified to process this transaction.");
            }
        }
    }
}
