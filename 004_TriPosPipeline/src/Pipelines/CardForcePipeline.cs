/*
 * Prepares the card force transaction pipeline. The constructor lists eleven operation types in
 * run order. InitializePipelineData copies request, lane and card values from InitializationData
 * onto the force DTO, then calls RemoveOperation to trim that list according to the lane's
 * quick-chip step. CheckIfPipelineCanRun rejects a null Lane or Transaction; the initialization
 * dereferences both without checking them itself.
 */
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// Represents a pipeline used to process a force transaction for a credit card.
    /// </summary>
    public class CardForcePipeline : TransactionPipelineBase<CardForceInitializeDto, CardForcePipelineDto>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardForcePipeline" /> class.
        /// </summary>
        public CardForcePipeline()
        {
            // Add operations to the pipeline in an ordered process.
            OperationTypes.Add(typeof(InitializePipelineOperation));
            // ObtainCardData, ProcessCardData and GetPaymentTypeForForce are all removed in the
            // QuickChip step. In that step CardData, EntryMode and PaymentType come only from the
            // values InitializationData supplies.
            OperationTypes.Add(typeof(ObtainCardDataOperation));
            OperationTypes.Add(typeof(ProcessCardDataOperation));
            OperationTypes.Add(typeof(GetPaymentTypeForForceOperation));
            OperationTypes.Add(typeof(CreateTransactionFlowOperation));
            OperationTypes.Add(typeof(UserInteractionOperation));
            OperationTypes.Add(typeof(PreHostProcessingOperation));
            // The host and pin pad post-host steps are removed in the PreRead step, so a pre-read
            // never reaches HostProcessingOperation. PreReadPostHostProcessingOperation is kept
            // only for the PreRead and QuickChip steps.
            OperationTypes.Add(typeof(HostProcessingOperation));
            OperationTypes.Add(typeof(PinPadPostHostProcessingOperation));
            OperationTypes.Add(typeof(PreReadPostHostProcessingOperation));
            OperationTypes.Add(typeof(BuildTransactionProcessResponseOperation));
        }

        /// <summary>
        /// Initializes the pipeline data.
        /// </summary>
        /// <param name="data">The initialized pipeline data.</param>
        protected override void InitializePipelineData(CardForcePipelineDto data)
        {
            // Process any validation required for execution of the card payment account pipeline operations.
            data.TransactionType = TransactionType.CardForce;
            // The quick-chip switch at the end of this method reads Lane back as data.Lane, so
            // this assignment must come before it.
            data.ApplicationSection = InitializationData.Application;
            data.Credentials = InitializationData.Credentials;
            data.Lane = InitializationData.Lane;
            data.Address = InitializationData.Transaction.Address;

            data.ApprovalNumber = InitializationData.Transaction.ApprovalNumber;
            data.CardHolderPresentCode = InitializationData.Transaction.CardHolderPresentCode;
            data.ReferenceNumber = InitializationData.Transaction.ReferenceNumber;
            data.SalesTaxAmount = InitializationData.Transaction.SalesTaxAmount;

            // This work here is for Quick Chip.  We need to send a non-zero transaction amount in the Preread steps
            data.OriginalAmount = (InitializationData.Transaction.TransactionAmount == 0.00m) && data.Lane.QuickChipData != null && data.Lane.QuickChipData.QuickChipStep == QuickChipStep.PreRead ? 0.01m : InitializationData.Transaction.TransactionAmount;

            data.TransactionId = InitializationData.Transaction.TransactionId;
            data.Healthcare = InitializationData.Healthcare;
            data.RequestId = InitializationData.RequestId;
            data.PromptForSignature = InitializationData.PromptForSignature;
            data.Lodging = InitializationData.Lodging;
            data.AutoRental = InitializationData.AutoRental;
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
            data.CommercialCardCustomerCode = InitializationData.CommercialCardCustomerCode;
            // Assumes Lane.Config and its PinPad, Transaction and Application sections are
            // present. CheckIfPipelineCanRun tests only Lane and Transaction for null.
            data.IsUnattended = InitializationData.Lane.Config.PinPad.IsUnattended;
            data.Action = InitializationData.Action;
            data.BinFileName = InitializationData.Lane.Config.Application.BinFileName;
            data.IsPinPadInteractiveMode = InitializationData.Lane.Config.PinPad.IsInteractiveMode;
            data.InvokeManualEntry = InitializationData.InvokeManualEntry;
            // Copied as requested, but the PreRead step below overwrites it with false.
            data.DisplayTransactionAmount = InitializationData.DisplayTransactionAmount;

            // When lane configuration disallows tips, any TipAmount in the request is ignored and
            // the DTO keeps its own default.
            if (InitializationData.Lane.Config.Transaction.IsTipAllowed)
            {
                data.TipAmount = InitializationData.Transaction.TipAmount;
            }

            // Map the card data from the initialized pipeline data to the card force pipeline data.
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
            // Stored as the enum member's name string, so a force always starts with DCC marked as
            // not requested.
            data.DCCRequested = DCCRequestStatus.NotRequested.ToString();

            // Adjust our operations for quick chip functions
            if (data.Lane.QuickChipData == null)
            {
                // Without quick-chip data only the pre-read post-host step is removed, leaving the
                // other ten operations, host processing included.
                RemoveOperation(typeof(PreReadPostHostProcessingOperation));
            }
            else
            {

                // Resulting operation counts: PreRead runs nine and skips both host-side steps.
                // QuickChip runs five: initialize, transaction flow, host, pre-read post-host and
                // response build. PostRead and any unlisted step run the same ten as a lane with
                // no quick-chip data.
                switch (data.Lane.QuickChipData.QuickChipStep)
                {
                    case QuickChipStep.PreRead:
                        RemoveOperation(typeof(HostProcessingOperation));
                        RemoveOperation(typeof(PinPadPostHostProcessingOperation));
                        // Hides the amount during pre-read, overriding the
                        // DisplayTransactionAmount value copied from the request earlier.
                        data.DisplayTransactionAmount = false;
                        break;
                    case QuickChipStep.QuickChip:
                        // RequestedCashbackAmount is not set in this method, so cashback is
                        // whatever the DTO already holds in that property.
                        data.CashbackAmount = data.RequestedCashbackAmount;
                        data.EntryMode = InitializationData.EntryMode;
                        RemoveOperation(typeof(ObtainCardDataOperation));
                        RemoveOperation(typeof(ProcessCardDataOperation));
                        RemoveOperation(typeof(GetPaymentTypeForForceOperation));
                        RemoveOperation(typeof(UserInteractionOperation));
                        RemoveOperation(typeof(PreHostProcessingOperation));
                        RemoveOperation(typeof(PinPadPostHostProcessingOperation));
                        break;
                    case QuickChipStep.PostRead:
                        data.CashbackAmount = data.RequestedCashbackAmount;
                        data.EntryMode = InitializationData.EntryMode;
                        RemoveOperation(typeof(PreReadPostHostProcessingOperation));
                        break;
                    default:
                        // Any other step value is handled the same way as a lane with no
                        // quick-chip data.
                        RemoveOperation(typeof(PreReadPostHostProcessingOperation));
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
                // Names the missing Transaction property. InitializePipelineData reads
                // Transaction.Address, the amounts and other fields without checks, so this test
                // must pass first.
                throw new PropertyNullException("Transaction", "Transaction section must be specified to process this transaction.");
            }
        }
    }
}
