/*
 * Supports the store-and-forward flow. It classifies a request as a store or forward action from
 * its Action text, rejects both in cloud mode, and requires a request ID when forwarding. After a
 * transaction it adjusts the API and HTTP responses. It also moves records in the stored-message
 * repository between the Processed, Stored and Error states. The repository and config factory are
 * injected once, and the master config is fetched again on each ModifyResponseIfStore call.
 */
namespace TriPos.Api.Services
{
    #region Using Directives

    using System;
    using System.Net;

    using TriPos.Api.Exceptions;
    using TriPos.Api.ServiceModels;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.LocalStorage.Models;
using StoredTransaction = TriPos.Shared.LocalStorage.Models.StoredTransaction;
using TransactionFlowStatus = TriPos.Api.ServiceModels.TransactionFlowStatus;
    using TriPos.Shared.LocalStorage.Repositories;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Utilities;

    using ServiceStack;
    using ServiceStack.Web;

    #endregion Using Directives

    /// <summary>
    /// Store Forward Service Handler
    /// </summary>
    /// <seealso cref="TriPos.Api.Services.IStoreForwardServiceHandler" />
    public class StoreForwardServiceHandler : IStoreForwardServiceHandler
    {
        private readonly IConfigFactory configFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreForwardServiceHandler" /> class.
        /// </summary>
        public StoreForwardServiceHandler(IStoredMessageRepository storedMessageRepository, IConfigFactory configFactory)
        {
            this.StoredMessageRepository = storedMessageRepository;
            this.configFactory = configFactory;
        }

        /// <summary>
        /// Gets the stored message repository.
        /// </summary>
        /// <value>
        /// The stored message repository.
        /// </value>
        public IStoredMessageRepository StoredMessageRepository { get; }

        /// <summary>
        /// Validates the specified StoreForware request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <exception cref="RequestArgumentNullException">requestIdToForward</exception>
        public void Validate(IStoreForwardRequest request)
        {
            // The cloud check comes first, so in cloud mode a store or forward request fails with
            // MethodNotAllowedException before the request ID is looked at.
            this.ThrowIfStoreOrForwardInCloudMode(request);
            var isForwardTransaction = this.IsForwardTransaction(request);

            // Only forward actions need RequestIdToForward; a store action with Guid.Empty passes.
            if (isForwardTransaction && this.RequestIdToForwardIsEmptyGuid(request))
            {
                throw new RequestArgumentNullException("requestIdToForward");
            }
        }

        /// <summary>
        /// Determines whether the specified request is forward transaction.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns><c>true</c> if the specified request is forward transaction; otherwise, <c>false</c>.</returns>
        public bool IsForwardTransaction(IStoreForwardRequest request)
        {
            // A null Action yields null from the conditional call, and comparing that with true
            // gives false. Any casing of forward matches.
            return request.Action?.EqualsIgnoreCase("forward") == true;
        }

        /// <summary>
        /// Determines whether the specified request is store transaction.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns><c>true</c> if the specified request is store transaction; otherwise, <c>false</c>.</returns>
        public bool IsStoreTransaction(IStoreForwardRequest request)
        {
            return request.Action?.EqualsIgnoreCase("store") == true;
        }

        /// <summary>
        /// Modifies the response if store.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <param name="serviceResponse">The service response.</param>
        public void ModifyResponseIfStore(
            IStoreForwardRequest request,
            BaseResponse response,
            IResponse serviceResponse)
        {
            var masterConfig = this.configFactory.GetMasterConfig();

            // Processor is cleared only when all three hold: the action is not store, the status
            // is not ApprovedByMerchant, and the response is online or the configured store mode
            // is Automatic. For example, a forward action that comes back offline under a
            // non-automatic or missing store mode keeps Processor. The same response online has it
            // cleared.
            if (!this.IsStoreTransaction(request)
                && response.StatusCode != TransactionFlowStatus.ApprovedByMerchant
                && (!response.IsOffline
                || masterConfig.Transaction.Store?.StoreMode == StoreForwardModeDto.Automatic))
            {
                response.Processor = null;
            }

            // Merchant-approved responses are reported with HTTP 202 Accepted; other status codes
            // are left as they were.
            if (response.StatusCode == TransactionFlowStatus.ApprovedByMerchant)
            {
                serviceResponse.StatusCode = (int)HttpStatusCode.Accepted;
            }
        }

        private void ThrowIfStoreOrForwardInCloudMode(IStoreForwardRequest request)
        {
            // The environment check comes first, so outside the cloud this method never looks at
            // the action.
            if (EnvironmentUtility.IsCloud())
            {
                if (this.IsStoreTransaction(request) || this.IsForwardTransaction(request))
                {
                    throw new MethodNotAllowedException("Store and forward is not supported in triPOS Cloud");
                }
            }
        }

        private bool RequestIdToForwardIsEmptyGuid(IStoreForwardRequest request)
        {
            return request.RequestIdToForward == Guid.Empty;
        }

        /// <summary>
        /// Marks the stored message as processed.
        /// </summary>
        /// <param name="storedRequestId">The stored request identifier.</param>
        /// <param name="response">The response.</param>
        /// <exception cref="InvalidRecordStatusForForwardRequestException">The transaction process response received from the host is not valid to be set as processed status.</exception>
        public void MarkStoredMessageProcessed(Guid storedRequestId, BaseCardResponse response)
        {
            StoredTransaction storedMessage = this.GetStoredMessage(storedRequestId);

            // A missing record, a record with Id 0, or a response with no non-blank TransactionId
            // all throw before anything is changed. A null response fails this check too, so
            // response is non-null for the reads below.
            if (storedMessage == null || storedMessage.Id == 0 || !this.CanStoredMessageBeMarkedProcessed(response))
            {
                throw new InvalidRecordStatusForForwardRequestException("The transaction process response received from the host is not valid to be set as processed status.");
            }

            // A record already in Processed is logged and left untouched, so forwarding the same
            // request twice saves nothing the second time.
            if (storedMessage.State == StoredTransactionState.Processed.ToString())
            {
                Log.Error($"The requestId {storedMessage.RequestId} sent to forward has already been marked as processed.", storedMessage.RequestId);

                return;
            }

            storedMessage.State = StoredTransactionState.Processed.ToString();
            storedMessage.LastTouchedOnUtc = DateTime.UtcNow;
            // Once processed, the stored instance payload is replaced with the JSON of an empty
            // string, and the host response is stored in Response.
            storedMessage.InstanceAsJson = string.Empty.ToJson();
            storedMessage.Response = response.ToJson();
            storedMessage.TransactionId = response.TransactionId;
            // ToUniversalTime converts a Local or Unspecified CreatedDate to UTC and leaves one
            // already of Utc kind unchanged.
            storedMessage.CreatedDate = storedMessage.CreatedDate.ToUniversalTime();

            // A failed save is logged and then thrown, unlike the two other mark methods, which
            // only log.
            if (!this.StoredMessageRepository.Save(storedMessage))
            {
                var message = $"Unable to mark  the stored message processed with requestId {storedMessage.RequestId}.";
                Log.Error(message, storedMessage.RequestId);
                throw new InvalidRecordStatusForForwardRequestException(message);
            }
        }

        /// <summary>
        /// Marks the stored message back to stored.
        /// </summary>
        /// <param name="storedRequestId">The stored request identifier.</param>
        public void MarkStoredMessageBackToStored(Guid storedRequestId)
        {
            // Every failure is caught and logged, so callers never see an exception. This includes
            // a null record from Read, which throws on the State assignment.
            try
            {
                StoredTransaction storedMessage = this.GetStoredMessage(storedRequestId);
                storedMessage.State = StoredTransactionState.Stored.ToString();
                storedMessage.LastTouchedOnUtc = DateTime.UtcNow;

                if (!this.StoredMessageRepository.Save(storedMessage))
                {
                    Log.Error($"The stored message processed with requestId {storedMessage.RequestId} failed to update and failed to set the status back to stored.", storedMessage.RequestId);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"The stored message processed with requestId {storedRequestId} failed to update and failed to set the status back to stored.", ex, storedRequestId);
            }
        }

        /// <summary>
        /// Marks the stored message as error.
        /// </summary>
        /// <param name="storedRequestId">The stored request identifier.</param>
        public void MarkStoredMessageAsError(Guid storedRequestId)
        {
            // This follows the same pattern as above: a failed read or save is only logged,
            // leaving the record in whatever state it had.
            try
            {
                StoredTransaction storedMessage = this.GetStoredMessage(storedRequestId);
                storedMessage.State = StoredTransactionState.Error.ToString();
                storedMessage.LastTouchedOnUtc = DateTime.UtcNow;

                if (!this.StoredMessageRepository.Save(storedMessage))
                {
                    Log.Error($"The stored message processed with requestId {storedRequestId} failed to update and failed to set the status to Error.", storedRequestId);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"The stored message processed with requestId {storedRequestId} failed to update and failed to set the status to Error.", ex, storedRequestId);
            }
        }

        private StoredTransaction GetStoredMessage(Guid storedRequestId)
        {
            // Returns whatever the repository's Read gives. Callers handle a null result
            // differently: MarkStoredMessageProcessed throws, and the other two log it through
            // their catch.
            return this.StoredMessageRepository.Read(storedRequestId);
        }

        private bool CanStoredMessageBeMarkedProcessed(BaseResponse response)
        {
            // Returns false for a null response or a TransactionId that is null, empty or
            // whitespace.
            return !string.IsNullOrWhiteSpace(response?.TransactionId);
        }
    }
}
