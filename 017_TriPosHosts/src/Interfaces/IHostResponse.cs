using System;
using System.Collections.Generic;
using TriPos.Hosts.Common;
using TriPos.Shared.Common;

namespace TriPos.Hosts.Interfaces
{
    /// <summary>
    /// Response data returned from the host
    /// </summary>
    public interface IHostResponse
    {
        /// <summary>
        /// The authorization number returned by the host.
        /// </summary>
        string HostApprovalNumber { get; set; }
        /// <summary>
        /// The amount authorized by the host.
        /// </summary>
        decimal HostApprovedAmount { get; set; }
        /// <summary>
        /// The card logo returned by the host
        /// </summary>
        string HostCardLogo { get; set; }
        /// <summary>
        /// The card number that was authorized by the host.
        /// </summary>
        string HostCardNumberMasked { get; set; }
        /// <summary>
        /// POS supplied account Id code
        /// </summary>
        string HostPaymentAccountId { get; set; }
        /// <summary>
        /// POS supplied account reference number
        /// </summary>
        string HostPaymentAccountReferenceNumber { get; set; }
        /// <summary>
        /// The payment brand reported by the host, kept apart from HostCardLogo.
        /// </summary>
        string HostPaymentBrand { get; set; }
        /// <summary>
        /// The exact response from the host.
        /// </summary>
        string HostRawResponse { get; set; }
        /// <summary>
        /// The raw message being sent to the host.
        /// </summary>
        string HostRawRequest { get; set; }
        /// <summary>
        /// Indicates the host returned an error.
        /// </summary>
        bool HostRequestFailed { get; set; }
        /// <summary>
        /// Indicates if the transaction was approved.
        /// </summary>
        bool HostRequestWasApproved { get; set; }
        /// <summary>
        /// The result code returned from the host.
        /// </summary>
        TriPosHostResponseCode TriPosHostResponseCode { get; set; }
        /// <summary>
        /// The express response code.
        /// </summary>
        string ExpressResponseCode { get; set; }
        /// <summary>
        /// The express response message.
        /// </summary>
        string ExpressResponseMessage { get; set; }
        /// <summary>
        /// The raw result code returned from the host.
        /// </summary>
        string HostResponseCode { get; set; }
        /// <summary>
        /// The raw result message returned from the host.
        /// </summary>
        string HostResponseMessage { get; set; }
        /// <summary>
        /// The date and time the host processed the transaction.
        /// </summary>
        DateTime HostTransactionDateTime { get; set; }
        /// <summary>
        /// The host's unique id for a transaction.
        /// </summary>
        string HostTransactionId { get; set; }
        /// <summary>
        /// The unique identifier used for card brand networks
        /// </summary>
        string NetworkTransactionId { get; set; }
        /// <summary>
        /// Indicates if the transaction was approved.
        /// </summary>
        bool IsApproved { get; set; }
        /// <summary>
        /// Any optional log messages returned from the host.
        /// </summary>
        List<string> LogMessages { get; set; }
        /// <summary>
        /// Where the transaction stands in the terminal's flow, separate from the host's approval
        /// flags.
        /// </summary>
        TransactionFlowStatus StatusCode { get; set; }
        /// <summary>
        /// The host reference number.
        /// </summary>
        string HostReferenceNumber { get; set; }
        /// <summary>
        /// Stores emv tags
        /// </summary>
        TlvCollection EmvTags { get; set; }
        /// <summary>
        /// Balance Amount on a debit card
        /// </summary>
        decimal? BalanceAmount { get; set; }
        /// <summary>
        /// Currency Code for Balance Amount
        /// </summary>
        string BalanceCurrencyCode { get; set; }
        /// <summary>
        /// Set when the transaction must later be sent to the host through a TransactionUpdate
        /// request.
        /// </summary>
        bool TransactionUpdateRequired { get; set; }
        /// <summary>
        /// Processor Type
        /// </summary>
        ProcessorName ProcessorName { get; set; }
        /// <summary>
        /// Network Label of the card that was used
        /// </summary>
        string NetworkLabel { get; set; }
        /// <summary>
        /// Token identifier returned by the host, if one was created or used.
        /// </summary>
        string TokenId { get; set; }
        /// <summary>
        /// Name of the provider that issued TokenId.
        /// </summary>
        string TokenProvider { get; set; }
        /// <summary>
        /// Gift card points balance, kept as the text the host returned.
        /// </summary>
        string GiftPointsBalance { get; set; }
        /// <summary>
        /// Gift card reward level, as returned by the host.
        /// </summary>
        string GiftRewardLevel { get; set; }
        /// <summary>
        /// Amount in the foreign currency when currency conversion applies, kept as text and not as
        /// a decimal.
        /// </summary>
        string ForeignTransactionAmount { get; set; }
        /// <summary>
        /// Currency code for ForeignTransactionAmount.
        /// </summary>
        string ForeignCurrencyCode { get; set; }
        /// <summary>
        /// Exchange rate used for the conversion, kept as the host's text.
        /// </summary>
        string ConversionRate { get; set; }
        /// <summary>
        /// Whether dynamic currency conversion was requested, held as a string and not as a bool.
        /// </summary>
        string DCCRequested { get; set; }
    }
}
