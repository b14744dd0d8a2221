/*
 * Holds card data alongside account, expiry, cardholder, service code and security code fields,
 * BIN results (file name, flags, value, networks), entry mode, payment type and non-financial card
 * details, with the lane and unattended flag.
 */
using System.Collections.Generic;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IProcessCardDataDto : IRequestId
    {
        string AccountNumber { get; set; }
        string BinFileName { get; set; }
        BinFlag BinFlags { get; set; }
        string BinValue { get; set; }
        CardData CardData { get; set; }
        string CardHolderName { get; set; }
        SecurityCodeData CardSecurityCodeData { get; set; }
        TransactionDataEntryModeDto EntryMode { get; set; }
        string ExpirationMonth { get; set; }
        string ExpirationYear { get; set; }
        /// <summary>
        /// A HashSet, so each network name is stored once however often it is added.
        /// </summary>
        HashSet<string> Networks { get; set; }
        PaymentType PaymentType { get; set; }
        string ServiceCode { get; set; }
        string TransactionId { get; set; }
        bool HasBinEntry { get; set; }
        bool IsUnattended { get; set; }
        bool NonFinancialExpected { get; set; }
        NonFinancialCardDto NonFinancialCard { get; set; }
        /// <summary>
        /// Both restrictions are get-only, so card processing reads them but cannot change them
        /// through this interface.
        /// </summary>
        bool IsDebitAllowed { get; }
        PaymentType[] AllowedPaymentTypes { get; }
        ILaneContext Lane { get; set; }
    }
}
