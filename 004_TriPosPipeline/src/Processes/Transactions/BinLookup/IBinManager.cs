/*
 * Internal BIN table manager. It adds entries one text line at a time, loads a file and returns an
 * Int32, finds entries by clear or encrypted account number, and writes the table to a file. Every
 * member except AddBinEntry also takes a request Guid.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TriPos.Pipeline.Processes.Transactions.BinLookup {
    internal interface IBinManager {
        void AddBinEntry(String line);
        BinEntry FindBinUsingClearAccountNumber(String accountNumber, Guid requestGuid);
        BinEntry FindBinUsingEncryptedAccountNumber(String accountNumber, Guid requestGuid);
        Int32 LoadBinFile(String fileName, Guid requestGuid);
        void WriteTriPosBinFile(String filename, Guid requestGuid);
    }
}
