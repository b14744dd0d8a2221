/*
 * Decides whether a payment transaction is saved locally instead of sent to the host, and then
 * saves, lists and soft-deletes those saved records through the stored-message repository.
 * ShouldStoreTransaction is the gate. It allows storing on a manual "Store" action, or in
 * Automatic store mode while the shared HostConnectionStatus reports offline. It then throws if
 * the transaction is EMV with online PIN, over the lane limit or over the unprocessed total, and
 * calls GetStorePaymentType to force the payment type to Credit. StoreTransactionToDatabase writes
 * the record, and repository saves in this class run under one lock object shared with
 * DeleteStoredTransactionFromDatabase.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Newtonsoft.Json;
using ServiceStack;
using TriPos.Hosts.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Services
{
    public class StoreAndForwardService : IStoreAndForwardService
    {
        private readonly IConfigFactory configFactory;
        private readonly IStoredMessageRepository storedMessageRepository;
        /// <summary>
        /// This is read from the injected status object on every access and never cached, so each
        /// check sees the current connection state.
        /// </summary>
        public bool IsHostOnline => hostConnectionStatus.IsOnline;
        private readonly HostConnectionStatus hostConnectionStatus;

        /// <summary>
        /// This lock covers the saves here and the unprocessed-total check in
        /// StoreTransactionToDatabase. It only serializes callers of this instance.
        /// </summary>
        private readonly object locker = new object();

        public StoreAndForwardService(IStoredMessageRepository storedMessageRepository, IConfigFactory configFactory, HostConnectionStatus hostConnectionStatus)
        {
            this.storedMessageRepository = storedMessageRepository;
            this.hostConnectionStatus = hostConnectionStatus;
            this.configFactory = configFactory;
        }

        public bool ShouldStoreTransaction(IStorableTransaction transactionData)
        {
            var masterConfig = configFactory.GetMasterConfig();
            var shouldStoreTransaction = false;

            // The DTO flag is set before any check, so it is written even when the method later
            // throws or returns false.
            transactionData.IsHostOnline = IsHostOnline;

            // A manual "Store" request is checked whether or not the host is online. Without one,
            // storing only happens in Automatic store mode while the host is offline.
            if (IsManualStoreTransaction(transactionData))
            {
                // The checks short-circuit in order: EMV online PIN first, then the lane limit,
                // then the unprocessed total. Only the first failing check logs its error, and a
                // failure throws instead of returning false.
                shouldStoreTransaction = !IsTransactionEmvWithOnlinePin(transactionData) &&
                    !IsTransactionOverLaneLimit(transactionData) &&
                    !IsTransactionOverUnprocessedLimit(transactionData);

                if (!shouldStoreTransaction)
                {
                    throw new NonStorableTransactionException("The transaction cannot be stored. Please check the logs for more details.");
                }
            }
            else if (masterConfig.Transaction.Store?.StoreMode == StoreForwardModeDto.Automatic && !IsHostAvailable())
            {
               shouldStoreTransaction = !IsTransactionEmvWithOnlinePin(transactionData) &&
                    !IsTransactionOverLaneLimit(transactionData) &&
                    !IsTransactionOverUnprocessedLimit(transactionData);

                if (!shouldStoreTransaction)
                {
                    throw new NonStorableTransactionException("The host is offline and the transaction cannot be stored. Please check the logs for more details.");
                }
            }

            // When neither branch applies, for example the host is online and there is no manual
            // action, or the store mode is not Automatic, the method returns false and changes
            // only IsHostOnline.
            if (shouldStoreTransaction)
            {
                // CurrentEnvironment takes the TestMode setting from the master config.
                transactionData.CurrentEnvironment = masterConfig.Application.TestMode;

                // GetStorePaymentType runs first, so a credit-capable card presented with another
                // payment type, such as debit, is converted to Credit before the check below.
                GetStorePaymentType(transactionData);

                // GetStorePaymentType leaves PaymentType untouched when the host is online and the
                // action is not manual, so any non-Credit value that reaches here is rejected.
                if (!IsCreditTransaction(transactionData))
                {
                    throw new UnsupportedPaymentTypeException("Store and Forward only supports credit capable cards.");
                }

                Log.Trace("StoreAndForwardService: Transaction will be stored.", transactionData);
            }

            return shouldStoreTransaction;
        }

        public bool DeleteStoredTransactionFromDatabase(Guid requestID)
        {
            var isStoredTransactionDeleted = false;
            // Only a record still in the Stored state can be deleted. The state match
            // ignores case. If there is no match, the method returns false and nothing is written.
            var storedTransaction = GetStoredTransactions()
                .Where(x => x.RequestId.Equals(requestID) &&
                            String.Compare(x.State, StoredTransactionState.Stored.ToString(), ignoreCase: true) == 0)
                .FirstOrDefault();

            if (storedTransaction != null)
            {
                // The record is marked Deleted and kept, not removed. The return value is whatever
                // the repository's Save reports.
                storedTransaction.State = StoredTransactionState.Deleted.ToString();

                lock (locker)
                {
                    isStoredTransactionDeleted = storedMessageRepository.Save(storedTransaction);
                }
            }

            return isStoredTransactionDeleted;
        }

        public void StoreTransactionToDatabase(string hostDataMessageAsJson, IStoreAndForwardDto transactionData)
        {
            // The value -1 is never used. It is overwritten before the limit comparison in the
            // Automatic branch, and the variable is unused otherwise.
            decimal totalUnprocessedAmount = -1;
            var storedMessage = new StoredTransaction
            {
                InstanceAsJson = hostDataMessageAsJson,
                TriPosType = typeof(HostData).AssemblyQualifiedName,
                RequestId = new Guid(transactionData.RequestId),
                State = StoredTransactionState.Stored.ToString(),
                TotalAmount = transactionData.TotalAmount,
                TransactionType = transactionData.TransactionType.ToString(),
                OriginalRequestId = string.Empty
            };

            // If exactly one stored record already has this RequestId with a Completion type, the
            // new record gets a fresh Guid and keeps the incoming id in OriginalRequestId.
            // Example: a stored Completion has id A, so storing id A again gives RequestId = new
            // Guid and OriginalRequestId = "A". With zero or two or more matches, the id is kept.
            if (GetStoredTransactions()?.Count(x => x.RequestId.Equals(storedMessage.RequestId) &&
                String.Compare(x.TransactionType,
                TransactionType.Completion.ToString(),
                ignoreCase: true) == 0) == 1)
            {
                storedMessage.OriginalRequestId = storedMessage.RequestId.ToString();
                storedMessage.RequestId = Guid.NewGuid();
            }

            var masterConfig = configFactory.GetMasterConfig();

            var storeAndForwardMode = masterConfig.Transaction.Store?.StoreMode;

            // Only these five types are written. For any other type, the lock is taken and
            // released with no write and no exception.
            List<TransactionType> validTransactionList = new List<TransactionType>
            {
                    TransactionType.Sale,
                    TransactionType.CardSale,
                    TransactionType.Refund,
                    TransactionType.PreAuthorization,
                    TransactionType.Completion
            };

            lock (locker)
            {
                // The limit is checked again only in Automatic mode for non-manual requests.
                // Manual "Store" requests skip it here. The total is read and the record saved
                // inside the same lock.
                if (storeAndForwardMode == StoreForwardModeDto.Automatic && !IsManualStoreTransaction(transactionData))
                {
                    try
                    {
                        totalUnprocessedAmount = storedMessageRepository.GetUnprocessedTotalAmount();
                    }
                    catch (Exception ex)
                    {
                        // Only the inner exception's message is kept in the new exception.
                        throw new UnableToPullRecordFromDatabaseException("An exception occurred when attempting to get total amounts from the stored transactions in database: " + ex.Message);
                    }
                    // The limit is nullable, so with no Store config the comparison is false and
                    // nothing is thrown. Example: 400 unprocessed + 150 = 550 against a limit of
                    // 500 throws.
                    if (totalUnprocessedAmount + transactionData.TotalAmount > masterConfig.Transaction.Store?.UnprocessedTotalAmountLimit)
                    {
                        throw new StoredTransactionsExceedLimitException("Total unprocessed stored transactions exceed the UnprocessedTotalAmountLimit value set in the config.");
                    }
                }
                if (validTransactionList.Contains(transactionData.TransactionType))
                {
                    try
                    {
                        storedMessageRepository.Save(storedMessage);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Unable to persist the StoredMessage to the db. StoredMessage:" + JsonConvert.SerializeObject(storedMessage), ex, transactionData);

                        // A SQLite constraint violation is reported as a duplicate request id. The
                        // full record was already logged above.
                        if (ex is SQLiteException sqLiteException && sqLiteException.ResultCode == SQLiteErrorCode.Constraint)
                        {
                            throw new UnableToPersistTransactionException("The tp-request-id must be unique to store the transaction.");
                        }
                        else
                        {
                            throw new UnableToPersistTransactionException("Unable to persist the StoredMessage to the db");
                        }
                    }
                }
            }

            Log.Trace("Transaction is stored in the database.", transactionData);
        }

        /// <summary>
        /// This method determines whether the payment type needs to be converted to Credit.
        /// </summary>
        /// <param name="transactionData">Pipeline dto.</param>
        /// <returns>Boolean value indicating whether payment type is converted to Credit.</returns>
        public bool GetStorePaymentType(IStoreAndForwardDto transactionData)
        {
            var didChangePaymentType = false;

            transactionData.IsHostOnline = IsHostOnline;

            // The conversion runs only when the host is offline or the action is a manual store.
            // The healthcare check comes first, so a card that is both healthcare- and
            // credit-capable is rejected. The method returns true only when this block completes.
            if (!IsHostOnline || IsManualStoreTransaction(transactionData))
            {
                if (transactionData.IsCardHealthcareCapable)
                {
                    throw new CardNotSupportedException("Unable to store prepaid FSA Card.", TransactionFlowStatus.SwipedCardNotSupported);
                }
                else if(transactionData.IsCardCreditCapable)
                {
                    transactionData.PaymentType = PaymentType.Credit;
                }
                else
                {
                    Log.Error("Store and Forward only supports credit capable cards.", transactionData);
                    throw new UnsupportedPaymentTypeException("Store and Forward only supports credit capable cards.");
                }

                didChangePaymentType = true;
            }

            return didChangePaymentType;
        }

        public IEnumerable<StoredTransaction> GetStoredTransactions()
        {
            try
            {
                // ToList makes the repository query run inside the try, so read failures come out
                // as UnableToPullRecordFromDatabaseException. Every call reads the repository
                // again.
                var storedTransactions = storedMessageRepository.GetStoredMessages();

                Log.Trace("Transactions read from the database.");

                return storedTransactions.ToList();
            }
            catch(Exception ex)
            {
                Log.Error("Unable to read transactions from the database.", ex);
                throw new UnableToPullRecordFromDatabaseException($"Unable to read transactions from the database : " + ex.Message);
            }
        }

        private bool IsManualStoreTransaction(IStoreAndForwardDto transactionData)
        {
            // A null Action gives false. The match ignores case, so "store" and "STORE" both
            // count.
            return transactionData.Action?.EqualsIgnoreCase("Store") ?? false;
        }

        private bool IsHostAvailable()
        {
            // This method only adds a trace line. Its result is the same as IsHostOnline.
            if (IsHostOnline)
            {
                Log.Trace("StoreAndForwardService: Host is currently online. Transaction will NOT be stored.");
            }

            return IsHostOnline;
        }

        private bool IsTransactionOverUnprocessedLimit(IStoreAndForwardDto transactionData)
        {
            // With no Store config the limit is 0, so any positive total counts as over. Example:
            // 0 unprocessed + 10 > 0 means over.
            var unprocessedTotalAmountLimit = configFactory.GetMasterConfig().Transaction.Store?.UnprocessedTotalAmountLimit ?? 0;
            var totalUnprocessedAmount = storedMessageRepository.GetUnprocessedTotalAmount() + transactionData.TotalAmount;
            var isTransactionOverLimit = totalUnprocessedAmount > unprocessedTotalAmountLimit;

            if (isTransactionOverLimit)
            {
                Log.Error("StoreAndForwardService: Unprocessed transaction total " + $"{totalUnprocessedAmount:0.00}" + " is over maximum unprocessed stored transaction limit. Max Limit: " + $"{unprocessedTotalAmountLimit:0.00}" + ". Transaction will NOT be stored.", transactionData);
            }

            return isTransactionOverLimit;
        }

        private static bool IsTransactionOverLaneLimit(IStoreAndForwardDto transactionData)
        {
            // Lane must be non-null. A missing StoreConfiguration gives a limit of 0, which
            // rejects every positive amount. An amount exactly equal to the limit passes, because
            // the test is strictly greater.
            var laneLimit = transactionData.Lane.StoreConfiguration?.TransactionAmountLimit ?? 0;
            var isTransactionOverLimit = transactionData.TotalAmount > laneLimit;

            if (isTransactionOverLimit)
            {
                Log.Error("StoreAndForwardService: Transaction of " + $"{transactionData.TotalAmount:0.00}" + " is over maximum transaction limit for lane. Max Limit: " + $"{laneLimit:0.00}" + ". Transaction will NOT be stored.", transactionData);
            }

            return isTransactionOverLimit;
        }

        private static bool IsTransactionEmvWithOnlinePin(IStoreAndForwardDto transactionData)
        {
            // Only contact chip entry with PIN data present is flagged. Other entry modes carrying
            // PIN data are not.
            var isTransactionEmvWithOnlinePin = transactionData.EntryMode == TransactionDataEntryModeDto.ContactIcc &&
                transactionData.CardPinData != null;

            if (isTransactionEmvWithOnlinePin)
            {
                Log.Error("StoreAndForwardService: Transaction is EMV with online PIN. Transaction will NOT be stored.", transactionData);
            }

            return isTransactionEmvWithOnlinePin;
        }

        private static bool IsCreditTransaction(IStoreAndForwardDto transactionData)
        {
            // Only an exact Credit payment type passes.
            var isCreditTransaction = transactionData.PaymentType == PaymentType.Credit;

            if (!isCreditTransaction)
            {
                Log.Error("StoreAndForwardService: Transaction is NOT credit. Transaction will NOT be stored.", transactionData);
            }

            return isCreditTransaction;
        }
    }
}
