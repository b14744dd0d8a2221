/*
 * Store-and-forward service contract. It reports whether the host is online, decides whether a
 * transaction should be stored, saves a transaction with its host message already serialized as
 * JSON, deletes an entry by request Guid and lists stored transactions. Deletion reports its
 * outcome as a bool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Pipeline.Services
{
    public interface IStoreAndForwardService {
        bool IsHostOnline { get; }

        bool ShouldStoreTransaction(IStorableTransaction transactionData);

        void StoreTransactionToDatabase(string hostDataMessageAsJson, IStoreAndForwardDto transactionData);

        bool GetStorePaymentType(IStoreAndForwardDto transactionData);

        bool DeleteStoredTransactionFromDatabase(Guid requestID);

        IEnumerable<StoredTransaction> GetStoredTransactions();
    }
}
