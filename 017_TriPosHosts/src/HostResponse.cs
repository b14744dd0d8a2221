using System;
using System.Collections.Generic;
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Common;

namespace TriPos.Hosts
{
    /// <summary>
    /// Class HostResponse.
    /// Implements the <see cref="TriPos.Hosts.Interfaces.IHostResponse" />
    /// </summary>
    /// <seealso cref="TriPos.Hosts.Interfaces.IHostResponse" />
    public class HostResponse : IHostResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HostResponse"/> class.
        /// </summary>
        public HostResponse()
        {
            // LogMessages starts as an empty list, so callers can append to it without a null
            // check unless the property is replaced.
            LogMessages = new List<string>();
            // The code and status start at Unknown, so a response that is never filled in does not
            // read as an approval.
            TriPosHostResponseCode = TriPosHostResponseCode.Unknown;
            // HostResponseMessage starts empty rather than null, while the other string properties
            // stay null until set.
            HostResponseMessage = string.Empty;
            // StatusCode starts at Unknown and keeps that value until the processing flow assigns
            // a result.
            StatusCode = TransactionFlowStatus.Unknown;
        }

        /// <summary>
        /// Gets or sets the host raw response.
        /// </summary>
        /// <value>The host raw response.</value>
        public string HostRawResponse { get; set; }

        /// <summary>
        /// Gets or sets the host approval number.
        /// </summary>
        /// <value>The host approval number.</value>
        public string HostApprovalNumber { get; set; }

        /// <summary>
        /// Gets or sets the host approved amount.
        /// </summary>
        /// <value>The host approved amount.</value>
        public decimal HostApprovedAmount { get; set; }

        /// <summary>
        /// Gets or sets the host card logo.
        /// </summary>
        /// <value>The host card logo.</value>
        public string HostCardLogo { get; set; }

        /// <summary>
        /// Gets or sets the host masked card number.
        /// </summary>
        /// <value>The host masked card number.</value>
        public string HostCardNumberMasked { get; set; }

        /// <summary>
        /// Gets or sets the host payment account identifier.
        /// </summary>
        /// <value>The host payment account identifier.</value>
        public string HostPaymentAccountId { get; set; }

        /// <summary>
        /// Gets or sets the host payment account reference number.
        /// </summary>
        /// <value>The host payment account reference number.</value>
        public string HostPaymentAccountReferenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the host payment brand.
        /// </summary>
        /// <value>The host payment brand.</value>
        public string HostPaymentBrand { get; set; }

        /// <summary>
        /// Gets or sets the host transaction date time.
        /// </summary>
        /// <value>The host transaction date time.</value>
        public DateTime HostTransactionDateTime { get; set; }

        /// <summary>
        /// Gets or sets the host transaction identifier.
        /// </summary>
        /// <value>The host transaction identifier.</value>
        public string HostTransactionId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [host request failed].
        /// </summary>
        /// <value><c>true</c> if [host request failed]; otherwise, <c>false</c>.</value>
        public bool HostRequestFailed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [host request was approved].
        /// </summary>
        /// <value><c>true</c> if [host request was approved]; otherwise, <c>false</c>.</value>
        public bool HostRequestWasApproved { get; set; }

        /// <summary>
        /// Gets or sets the host response code.
        /// </summary>
        /// <value>The host response code.</value>
        public TriPosHostResponseCode TriPosHostResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the Express response code.
        /// </summary>
        /// <value>The response code.</value>
        public string ExpressResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the Express response message.
        /// </summary>
        /// <value>The response message.</value>
        public string ExpressResponseMessage { get; set; }

        /// <summary>
        /// Gets or sets the host response code.
        /// </summary>
        /// <value>The response code.</value>
        public string HostResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the host response message.
        /// </summary>
        /// <value>The response message.</value>
        public string HostResponseMessage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the host request was is approved.
        /// </summary>
        /// <value><c>true</c> if this instance is approved; otherwise, <c>false</c>.</value>
        public bool IsApproved { get; set; }

        /// <summary>
        /// Gets or sets the log messages.
        /// </summary>
        /// <value>The log messages.</value>
        public List<string> LogMessages { get; set; }

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        /// <value>The status code.</value>
        public TransactionFlowStatus StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the host reference number.
        /// </summary>
        /// <value>The host reference number.</value>
        public string HostReferenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the emv tags.
        /// </summary>
        /// <value>The emv tags.</value>
        public TlvCollection EmvTags { get; set; }

        /// <summary>
        /// Gets or sets the balance amount.
        /// </summary>
        /// <value>
        /// The balance amount.
        /// </value>
        public decimal? BalanceAmount { get; set; }

        /// <summary>
        /// Gets or sets the balance currency code.
        /// </summary>
        /// <value>
        /// The balance currency code.
        /// </value>
        public string BalanceCurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the host requires a transaction update.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [transaction update required]; otherwise, <c>false</c>.
        /// </value>
        public bool TransactionUpdateRequired { get; set; }

        /// <summary>
        /// Gets or sets the name of the processor.
        /// </summary>
        /// <value>
        /// The name of the processor.
        /// </value>
        public ProcessorName ProcessorName { get; set; }

        /// <summary>
        /// Gets or sets the raw message sent to the host.
        /// </summary>
        public string HostRawRequest { get; set; }

        /// <summary>
        /// Gets or sets the identifier the card brand network gave the transaction.
        /// </summary>
        public string NetworkTransactionId { get; set; }

        /// <summary>
        /// Gets or sets the network label of the card used.
        /// </summary>
        public string NetworkLabel { get; set; }

        /// <summary>
        /// Gets or sets the token identifier.
        /// </summary>
        public string TokenId { get; set; }

        /// <summary>
        /// Gets or sets the token provider.
        /// </summary>
        public string TokenProvider { get; set; }

        /// <summary>
        /// Gets or sets the gift card points balance.
        /// </summary>
        public string GiftPointsBalance { get; set; }

        /// <summary>
        /// Gets or sets the gift card reward level.
        /// </summary>
        public string GiftRewardLevel { get; set; }

        /// <summary>
        /// Gets or sets the amount in the foreign currency.
        /// </summary>
        public string ForeignTransactionAmount { get; set; }

        /// <summary>
        /// Gets or sets the foreign currency code.
        /// </summary>
        public string ForeignCurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets the conversion rate.
        /// </summary>
        public string ConversionRate { get; set; }

        /// <summary>
        /// Gets or sets whether dynamic currency conversion was requested.
        /// </summary>
        public string DCCRequested { get; set; }
    }
}
