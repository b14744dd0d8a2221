/*
 * Exposes the store-and-forward queue: Get lists stored transactions and Delete removes one still
 * in the Stored state. Both read the full list from the injected handler and map entries into the
 * API's StoredTransaction model, converting string State and TransactionType into enums. Each call
 * runs inside a LoggingContext over its request and response.
 */
using ServiceStack;
using System;
using System.Linq;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Services;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
	[HeaderValidation]
	public class StoredTransactionsService : TriPosCloudService
	{
		private readonly IStoreAndForwardService storeForwardServiceHandler;

		public StoredTransactionsService(IStoreAndForwardService storeForwardServiceHandler)
		{
			this.storeForwardServiceHandler = storeForwardServiceHandler;
		}

		public GetStoredTransactionsResponse Get(GetStoredTransactionsRequest request)
		{
			// Initialize response then log the request/response at the end of this method
			var response = new GetStoredTransactionsResponse(Request);
			using (new LoggingContext(request, response))
			{
				try
				{
					var storedTransactions = storeForwardServiceHandler.GetStoredTransactions();

					// Every entry is projected, with Active and Unknown passed as the fallback
					// values for the enum conversions, and ToList materialises the result for the
					// response.
					response.StoredTransactions = storedTransactions.Select(x => new ServiceModels.StoredTransaction
					{
						RequestId = x.RequestId,
						State = x.State.ToEnumOrDefault<StoredTransactionState>(StoredTransactionState.Active),
						CreatedDate = x.CreatedDate,
						TotalAmount = x.TotalAmount,
						TransactionType = x.TransactionType.ToEnumOrDefault<TransactionType>(TransactionType.Unknown),
						TransactionId = x.TransactionId,
						Response = x.Response
					}).ToList();
				}
				catch (Exception ex)
				{
					// Exceptions matched by this check are rethrown; any other is logged and added
					// to the response, so the caller still receives a response object.
					if (IsGlobalExceptionHandlerExceptionType(ex))
						throw;

					// On failure the error is logged and recorded on the response.
					Log.Error(LogMessages.PostError, ex, request);
					response.AddError(ex);
				}
			}

			return response;
		}

		public DeleteStoredTransactionResponse Delete(DeleteStoredTransactionRequest request)
		{
			// Initialize response then log the request/response at the end of this method
			var response = new DeleteStoredTransactionResponse(Request);

			// This check sits before the LoggingContext and try block, so an unparseable ID such
			// as "abc" leaves the method as a StoredMessageNotFoundException instead of being
			// added to the response.
			if (!Guid.TryParse(request.RequestIdToDelete, out Guid requestGuid))
			{
				throw new StoredMessageNotFoundException($"Stored message with ID {request.RequestIdToDelete} not found.");
			}

			using (new LoggingContext(request, response))
			{
				try
				{
					var storedTransactions = storeForwardServiceHandler.GetStoredTransactions();

					// Only a Stored entry with this RequestId can be deleted; any other state is
					// reported as not found.
					if (storedTransactions.Any(x => x.State == StoredTransactionState.Stored.ToString() && x.RequestId.Equals(Guid.Parse(request.RequestIdToDelete))))
					{
						// Re-applies the same filter with the already parsed GUID, maps matches as
						// Get does, and takes one via FirstNonDefault.
						response.StoredTransaction = storedTransactions.Where(x => x.State == StoredTransactionState.Stored.ToString() && x.RequestId.Equals(requestGuid)).Select(x => new ServiceModels.StoredTransaction
						{
							RequestId = x.RequestId,
							State = x.State.ToEnumOrDefault<StoredTransactionState>(StoredTransactionState.Active),
							CreatedDate = x.CreatedDate,
							TotalAmount = x.TotalAmount,
							TransactionType = x.TransactionType.ToEnumOrDefault<TransactionType>(TransactionType.Unknown),
							TransactionId = x.TransactionId,
							Response = x.Response
						}).ToList().FirstNonDefault();

						// Deleted is set only when the handler reports success; otherwise the
						// returned entry keeps its Stored state.
						if (storeForwardServiceHandler.DeleteStoredTransactionFromDatabase(response.StoredTransaction.RequestId))
						{
							response.StoredTransaction.State = StoredTransactionState.Deleted;
						}
					}
					else
					{
						// Thrown inside the try, so unless the check above matches it, it ends up
						// as an error on the response.
						throw new StoredMessageNotFoundException($"Stored message with ID {request.RequestIdToDelete} not found.");
					}
				}
				catch (Exception ex)
				{
					if (IsGlobalExceptionHandlerExceptionType(ex))
						throw;

					Log.Error(LogMessages.PostError, ex, request);
					response.AddError(ex);
				}
			}

			return response;
		}
	}
}
