/*
 * Sends a previously stored transaction to the host as a deferred-authorization sale.
 * ProcessRequestAsync takes the stored record from the request itself when auto-forwarding, or
 * otherwise from the stored message repository, where its transaction type must match the request.
 * It then moves the repository record from Stored to Processing, deserializes the saved HostData,
 * flags it as deferred and awaits the host's forward sale. The response gets the bin attributes
 * copied from the stored data and is logged with the request id. Marking runs before the host
 * call, so a second forward of the same id fails while the first is under way.
 */
using System;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class ForwardProcess : IProcessRequest<ForwardRequestDto, TransactionProcessResponse>
    {
        public readonly IStoredMessageRepository StoredMessageRepository;

        public ForwardProcess(IStoredMessageRepository storedMessageRepository, IHost host)
        {
            storedMessageRepository.ThrowIfArgIsNull(nameof(storedMessageRepository));
            host.ThrowIfArgIsNull(nameof(host));

            StoredMessageRepository = storedMessageRepository;
            Host = host;
        }

        public IHost Host { get; set; }

        public async Task<TransactionProcessResponse> ProcessRequestAsync(ForwardRequestDto request)
        {
            var storedRequestId = request.RequestIdToForward;


            // Auto-forwarding skips the repository read and the type check.
            // MarkStoredMessageProcessing still reads the record by the same id and throws unless
            // it is in the Stored state.
            var storedMessage  = request.IsAutoForwarding ? request.Transaction : GetStoredMessage(storedRequestId, request.TransactionType);
            MarkStoredMessageProcessing(storedRequestId);
            var hostDataToForward = storedMessage.DeserializeInstanceDataMessage<HostData>("ProcessRequestAsync");
            hostDataToForward.DeferredAuthIndicator = true;
            var responseDto = await Host.ProcessForwardSaleAsync(hostDataToForward).ConfigureAwait(false);
            responseDto.BinAttributes = hostDataToForward.BinAttributes;
            LogTransactionDetails(responseDto, storedRequestId);

            // Unattended approvals report that the payment type needs no signature, overriding
            // whatever signature status the host returned.
            if(request.IsUnattended && responseDto.IsApproved)
            {
                responseDto.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByPaymentType;
            }
            return responseDto;
        }

        internal StoredTransaction GetStoredMessage(Guid storedRequestId, TransactionType transactionType)
        {
            var storedMessage = PullMessageFromStoredMessageRepository(storedRequestId);
            // If ToEnumOrNull yields null for the stored type string, that null never equals the
            // requested type, so this also throws.
            if (storedMessage.TransactionType.ToEnumOrNull<TransactionType>() != transactionType)
            {
                throw new RequestAndStoredTransactionTypeMismatchException(
                    $"A[n] {transactionType} request cannot forward a stored {storedMessage.TransactionType} transaction. Please make sure that the transaction type tied to the request-id matches the request.");
            }
            return storedMessage;
        }

        private void LogTransactionDetails(TransactionProcessResponse transactionProcessResponse, Guid storedRequestId)
        {
            var transactionFlowStatus = transactionProcessResponse.StatusCode.ParseToEnum<TransactionFlowStatus>();
            Log.Info($"FORWARD DETAILS: requestIdToForward: {storedRequestId}, processorResult: {transactionFlowStatus}, transctionId: {transactionProcessResponse.TransactionId}", storedRequestId);
        }

        private StoredTransaction PullMessageFromStoredMessageRepository(Guid storedRequestId)
        {
            StoredTransaction storedMessage;
            // Any read failure is rethrown as UnableToPullRecordFromDatabaseException, carrying
            // only the original exception's message text.
            try
            {
                storedMessage = StoredMessageRepository.Read(storedRequestId);
            }
            catch (Exception ex)
            {
                throw new UnableToPullRecordFromDatabaseException("An exception occurred when attempting to pull stored message from database: " + ex.Message);
            }

            if (storedMessage == null)
            {
                throw new StoredMessageNotFoundException($"Unable to find the stored message with the requestId {storedRequestId}");
            }

            // A record with no InstanceAsJson is rejected here, because there would be nothing to
            // deserialize for the host.
            if (string.IsNullOrEmpty(storedMessage.InstanceAsJson))
            {
                throw new StoredMessageContentIsBlankException("The record was pulled from the database successfully, but it does not have any stored data to deserialize");
            }

            return storedMessage;
        }

        /// <summary>
        /// Moves a Stored record to Processing. A missing record also fails the first check, since
        /// null never equals "Stored".
        /// </summary>
        public void MarkStoredMessageProcessing(Guid storedRequestId)
        {
            var storedMessage = StoredMessageRepository.Read(storedRequestId);
            // Any state other than Stored, such as Processing from an earlier forward, is treated
            // as already handled. The warning is logged, but the exception reports the record as
            // not found.
            if (storedMessage?.State != StoredTransactionState.Stored.ToString())
            {
                Log.Warn($"The stored message for the requestId {storedRequestId} has been already marked as processed.", storedRequestId);
                throw new StoredMessageNotFoundException($"Unable to find the stored message with the requestId {storedRequestId}");
            }

            var saved = false;
            // This is always true here, since a null record already threw above.
            if (storedMessage != null)
            {
                storedMessage.State = StoredTransactionState.Processing.ToString();
                saved = StoredMessageRepository.Save(storedMessage);
            }

            // A failed Save stops the forward before the host is called, using the same not-found
            // exception.
            if (!saved)
            {
                Log.Warn($"Failed to mark the stored message for the requestId {storedRequestId} as processing. Suspended the forwarding process.", storedRequestId);
                throw new StoredMessageNotFoundException($"Unable to find the stored message with the requestId {storedRequestId}");
            }
        }
    }
}
