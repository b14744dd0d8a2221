/*
 * Drains the store-and-forward queue one transaction at a time whenever a message arrives on the
 * automatic-forward channel. HandleMessage acts only when the master config's forward mode is
 * Automatic and the host connection is online. It then takes the oldest transaction still in the
 * Stored state from the repository. A non-reversal is skipped when a related record for its
 * OriginalRequestId is already sent to the acquirer or processed. The chosen record is rebuilt
 * into a ForwardRequestDto from its saved host data and sent through the forward process
 * synchronously. The store-forward handler then marks it processed, back to stored, or error,
 * depending on the response or exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Services;
using TriPos.Hosts.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.LocalStorage.Models;
using StoredTransaction = TriPos.Shared.LocalStorage.Models.StoredTransaction;
using TransactionFlowStatus = TriPos.Shared.Common.TransactionFlowStatus;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Api.AutomaticForward
{
    /// <summary>
    /// The attribute ties this subscriber to the AutomaticForwardEvent channel; each published
    /// event leads to at most one stored transaction being forwarded.
    /// </summary>
    [SubscribeHandlerToChannels(Channel.AutomaticForwardEvent)]
    public class PostAutomaticForward : ChannelSubscriber
    {
        private const string UnableToParseTransactionTypeExceptionMessage = "Unable to parse transactionType from stored transaction tp-request - id: ";
        private const string UnableToParseHostDataExceptionMessage = "Unable to parse hostData from stored transaction tp-request-id: ";
        /// <summary>
        /// Thrown from the switch default in BuildApiResponseFromPipelineResponse when a parsed
        /// type has no response mapping.
        /// </summary>
        private const string InvalidTransactionTypeExceptionMessage = "Invalid transaction type";
        /// <summary>
        /// Prefix for the trace written once a transaction is picked; HandleMessage appends the
        /// request id in parentheses after it.
        /// </summary>
        private const string AutomaticForwardProcess = "Automatic Forward Process: Transaction found, sending to host now (tp-request-id:";

        private readonly IStoredMessageRepository _storedMessageRepository;
        private readonly IConfigFactory _configFactory;
        /// <summary>
        /// Shared connection flag, read before anything is dequeued and read again after a
        /// HostUnreachable response to decide between retrying later and marking an error.
        /// </summary>
        private readonly HostConnectionStatus _hostConnectionStatus;
        /// <summary>
        /// Pipeline step that sends the rebuilt request to the host; ProcessStoredTransaction waits
        /// on it synchronously.
        /// </summary>
        private readonly IProcessRequest<ForwardRequestDto, TransactionProcessResponse> _forwardProcess;
        /// <summary>
        /// Every state change this class makes to a stored record goes through this handler:
        /// processed, back to stored, or error.
        /// </summary>
        private readonly IStoreForwardServiceHandler _storeForwardServiceHandler;

        public PostAutomaticForward(IStoredMessageRepository storedMessageRepository, IConfigFactory configFactory, HostConnectionStatus hostConnectionStatus, IProcessRequest<ForwardRequestDto, TransactionProcessResponse> forwardProcess, IStoreForwardServiceHandler storeForwardServiceHandler)
        {
            _storedMessageRepository = storedMessageRepository;
            _configFactory = configFactory;
            _hostConnectionStatus = hostConnectionStatus;
            _forwardProcess = forwardProcess;
            _storeForwardServiceHandler = storeForwardServiceHandler;
        }

        public override void HandleMessage(ChannelMessage message)
        {
            // Both gates run before the repository is touched, so in any non-automatic mode or
            // while offline the event is ignored and no record changes state.
            if (!ForwardModeIsAutomatic() || !_hostConnectionStatus.IsOnline)
                return;

            // Only the oldest record in the Stored state is taken; any further records wait for
            // later events.
            var storedTransaction = GetNextStoredTransaction();
            if (storedTransaction == null)
                return;
            Log.Trace($"{AutomaticForwardProcess}({storedTransaction.RequestId})");
            try
            {
				if (storedTransaction != null)
				{
					// Types are compared by enum name because the record keeps its type as text.
					// System reversals skip the related-record check and are forwarded directly.
					if (storedTransaction.TransactionType != TransactionType.SystemReversal.ToString())
					{
						var originalRequestID = storedTransaction.OriginalRequestId;
						var ReversalTransaction = GetReversalTransactionWithOriginalRequestID(originalRequestID);
						// A non-reversal is forwarded when its OriginalRequestId has no related
						// records, or when the first related record's State is neither
						// SentToAcquirer nor Processed. Example: a first related record in state
						// Processed makes both sides of the outer or false, so nothing is
						// forwarded and this method changes no state.
						if ((ReversalTransaction != null && ReversalTransaction.Count() == 0) || (ReversalTransaction.ToList()[0].State != StoredTransactionState.SentToAcquirer.ToString() && ReversalTransaction.ToList()[0].State != StoredTransactionState.Processed.ToString()))
							ProcessStoredTransaction(storedTransaction);
					}
					else
						ProcessStoredTransaction(storedTransaction);
				}
			}
            catch (RequestAndStoredTransactionTypeMismatchException e)
            {
                // A type mismatch puts the record back to Stored so a later event can pick it up
                // again, and the exception is rethrown to whoever raised the channel message.
                Log.Error(e, storedTransaction.RequestId);
                _storeForwardServiceHandler.MarkStoredMessageBackToStored(storedTransaction.RequestId);
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, including the parse errors thrown while building the request
                // or response, marks the record as error and is not rethrown. C# requires this
                // general catch to come after the more specific one above.
                Log.Error(e,storedTransaction.RequestId);
                _storeForwardServiceHandler.MarkStoredMessageAsError(storedTransaction.RequestId);
            }
        }

        private void ProcessStoredTransaction(StoredTransaction transaction)
        {
            // Blocks on the async call; GetAwaiter().GetResult() rethrows the original exception
            // rather than wrapping it in an AggregateException, so the typed catch in
            // HandleMessage still matches.
            var response = ForwardTransactionToHostAsync(transaction).GetAwaiter().GetResult();
            if (response.StatusCode == TransactionFlowStatus.HostUnreachable)
            {
                // Online status is read again after the call. If the connection dropped or the
                // processor reports itself offline, the record returns to Stored for a later
                // retry. An unreachable host while still online is marked as an error instead.
                if (!_hostConnectionStatus.IsOnline || response.Processor.IsProcessorOffline)
                {
                    _storeForwardServiceHandler.MarkStoredMessageBackToStored(transaction.RequestId);
                    return;
                }
                _storeForwardServiceHandler.MarkStoredMessageAsError(transaction.RequestId);
                return;
            }

            // Every status other than HostUnreachable reaches this point, and the record is marked
            // processed along with the mapped response.
            MarkedStoredMessageAsProcessed(transaction, response);
        }

        private bool ForwardModeIsAutomatic()
        {
            // Forward? yields null when the config has no forward section, and the empty check
            // turns that into false. The mode is matched by name, ignoring case, against the
            // Automatic name of StoreForwardModeDto rather than by value.
            var storeMode = _configFactory.GetMasterConfig().Transaction.Forward?.ForwardMode.ToString();
            return !string.IsNullOrEmpty(storeMode)
                   && storeMode.Equals(StoreForwardModeDto.Automatic.ToString(),
                       StringComparison.InvariantCultureIgnoreCase);
        }

        private StoredTransaction GetNextStoredTransaction()
        {
            return _storedMessageRepository.GetOldestTransactionWithStateOfStored();
        }
		private IEnumerable<StoredTransaction> GetReversalTransactionWithOriginalRequestID(string originalRequestId)
		{
			// Returns the records linked to the given original request id; HandleMessage looks
			// only at the first one.
			return _storedMessageRepository.GetTransactionDetailsOfOriginalRequestId(originalRequestId);
		}
        private Task<TransactionProcessResponse> ForwardTransactionToHostAsync(StoredTransaction transaction)
        {
            // Building throws before any host call when the stored type or host data can't be
            // read.
            var request = BuildForwardRequestDto(transaction);
            return _forwardProcess.ProcessRequestAsync(request);
        }
        private ForwardRequestDto BuildForwardRequestDto(StoredTransaction transaction)
        {
            // This TryParse overload is case-sensitive and also accepts numeric text, so the
            // stored type must be an exact enum name or a number.
            if (!Enum.TryParse<TransactionType>(transaction.TransactionType, out var transactionType))
                throw new InvalidTransactionTypeException($"Unable to parse transactionType from stored transaction tp-request - id: {{{transaction.RequestId}}}");

            // Credentials, application details and lane come from the host data saved with the
            // transaction, not from the current config.
            if(!transaction.TryDeserializeMessageInstanceData<HostData>( out var hostData))
                throw new ArgumentException($"Unable to parse hostData from stored transaction tp-request-id: {{{transaction.RequestId}}}");

            // Only TestMode is taken from the current master config.
            var config = _configFactory.GetMasterConfig();

            // The same stored request id fills both RequestIdToForward and RequestId;
            // IsAutoForwarding is always true here and logs are never requested.
            var request = new ForwardRequestDto
            {
                RequestIdToForward = transaction.RequestId,
                TransactionType = transactionType,
                IsAutoForwarding = true,
                RequestId = transaction.RequestId.ToString(),
                AcceptorId = hostData.Credentials.AcceptorId,
                AccountId = hostData.Credentials.AccountId,
                AccountToken = hostData.Credentials.AccountToken,
                ApplicationId = hostData.Application.ApplicationId,
                ApplicationName = hostData.Application.ApplicationName,
                ApplicationVersion = hostData.Application.ApplicationVersion,
                LaneId = hostData.LaneId,
                ReturnLogs = false,
                TerminalId = hostData.Credentials.TerminalId,
                TestMode = config.Application.TestMode,
                Transaction = transaction
            };
            return request;
        }

        private void MarkedStoredMessageAsProcessed(StoredTransaction transaction, TransactionProcessResponse response)
        {
            // Maps the pipeline result into the API response shape before it is saved with the
            // processed state.
            var apiResponse = BuildApiResponseFromPipelineResponse(transaction, response);

            _storeForwardServiceHandler.MarkStoredMessageProcessed(transaction.RequestId, apiResponse);
        }

        private BaseCardResponse BuildApiResponseFromPipelineResponse(StoredTransaction transaction, TransactionProcessResponse response)
        {
            // Type and host data are parsed again from the record, separately from the request
            // build.
            if (!Enum.TryParse<TransactionType>(transaction.TransactionType, out var transactionType))
                throw new InvalidTransactionTypeException($"Unable to parse transactionType from stored transaction tp-request - id: {{{transaction.RequestId}}}");
            if (!transaction.TryDeserializeMessageInstanceData<HostData>(out var hostData))
                throw new ArgumentException($"Unable to parse hostData from stored transaction tp-request-id: {{{transaction.RequestId}}}");

            var masterConfig = _configFactory.GetMasterConfig();

            // Switches on the lower-cased enum name, so TransactionType.CardSale becomes
            // "cardsale" and shares the sale branch with Sale. This runs after the host call, so a
            // type without a case here throws into the general catch in HandleMessage, and the
            // record is marked error after it was already forwarded.
            switch (transactionType.ToString().ToLower())
            {
                case "sale":
                case "cardsale":
                    var saleResponse = new SaleResponse(null);
                    saleResponse.UpdateResult(response, hostData.Credentials);
                    // MerchantId is set from the stored AcceptorId after UpdateResult has applied
                    // the pipeline response.
                    saleResponse.MerchantId = hostData.Credentials.AcceptorId;
                    return saleResponse;
                case "authorization":
                    var authorizationResponse = new AuthorizationResponse(null);
                    authorizationResponse.UpdateResult(response, hostData.Credentials);
                    authorizationResponse.MerchantId = hostData.Credentials.AcceptorId;
                    return authorizationResponse;
                case "refund":
                    var refundResponse = new RefundResponse(null);
                    refundResponse.UpdateResult(response, hostData.Credentials);
                    refundResponse.MerchantId = hostData.Credentials.AcceptorId;
                    return refundResponse;
                case "systemreversal":
                    // System reversals have no specific response type and use the base card
                    // response.
                    var systemReversalResponse = new BaseCardResponse(null);
                    systemReversalResponse.UpdateResult(response, hostData.Credentials);
                    systemReversalResponse.MerchantId = hostData.Credentials.AcceptorId;
                    return systemReversalResponse;
                default:
                    throw new InvalidTransactionTypeException(InvalidTransactionTypeExceptionMessage);
            }
        }
    }
}
