using System;
using System.Net.Http;
using System.Text;
using AutoMapper;
using ServiceStack.Text;
using TriPos.Hosts.Common;
using TriPos.Hosts.Express;
using TriPos.Shared;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.Hosts.Events
{
    /// <summary>
    /// Result raised when the processor answers a request. It carries the processor's reply, the
    /// card details it returned and the SDK's own reading of the response code.
    /// </summary>
    public class HostCompletedEventArgs : EventArgs
    {
        public string ExpressResponseCode { get; set; }

        public string ExpressResponseMessage { get; set; }

        public string ApprovalNumber { get; set; }

        /// <summary>
        /// Amount the processor approved. It can be lower than the amount requested when
        /// TriPosHostResponseCode is PartialApproval.
        /// </summary>
        public decimal HostApprovedAmount { get; set; }

        public string CardLogo { get; set; }

        public string HostCardNumberMasked { get; set; }

        public string PaymentAccountId { get; set; }

        public string PaymentAccountReferenceNumber { get; set; }

        public string HostPaymentBrand { get; set; }

        /// <summary>
        /// Unparsed reply exactly as the processor sent it. The other Host* properties hold values
        /// read from this reply.
        /// </summary>
        public string HostRawResponse { get; set; }

        /// <summary>
        /// Processor-specific code, kept as text. TriPosHostResponseCode holds the SDK's normalized
        /// form of the result.
        /// </summary>
        public string HostResponseCode { get; set; }

        public string HostResponseMessage { get; set; }

        /// <summary>
        /// Defaults to DateTime.MinValue when the processor gave no time, so ToString prints that
        /// value rather than an empty field.
        /// </summary>
        public DateTime HostTransactionDateTime { get; set; }

        /// <summary>
        /// Gets or sets the transaction identifier.
        /// </summary>
        /// <value>
        /// The transaction identifier.
        /// </value>
        public string TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the reference number.
        /// </summary>
        /// <value>
        /// The reference number.
        /// </value>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the host balance amount.
        /// </summary>
        /// <value>
        /// The host balance amount.
        /// </value>
        public decimal HostBalanceAmount { get; set; }

        /// <summary>
        /// Gets or sets the host balance currency code.
        /// </summary>
        /// <value>
        /// The host balance currency code.
        /// </value>
        public string HostBalanceCurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets the host emv tags.
        /// </summary>
        /// <value>
        /// The host emv tags.
        /// </value>
        public TlvCollection HostEmvTags { get; set; }

        /// <summary>
        /// Gets or sets the avs response code.
        /// </summary>
        /// <value>
        /// The avs response code.
        /// </value>
        public string AvsResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        public Token Token { get; set; }

        /// <summary>
        /// Gets or sets the expiration month.
        /// </summary>
        /// <value>
        /// The expiration month.
        /// </value>
        public string ExpirationMonth { get; set; }

        /// <summary>
        /// Gets or sets the expiration year.
        /// </summary>
        /// <value>
        /// The expiration year.
        /// </value>
        public string ExpirationYear { get; set; }

        /// <summary>
        /// Gets or sets the truncated card number.
        /// </summary>
        /// <value>
        /// The truncated card number.
        /// </value>
        public string TruncatedCardNumber { get; set; }

        /// <summary>
        /// Gets or sets the HostResponseCode of a request in terms of TriPOS as opposed to GenericHost
        /// </summary>
        public TriPosHostResponseCode TriPosHostResponseCode { get; set; }

        /// <summary>
        /// Enhanced BIN details if this was an Enhanced BIN response
        /// </summary>
        public EnhancedBin EnhancedBin { get; set; }

        /// <summary>
        /// Indicates whether or not Post Transaction Update (UPDT) should be called after this
        /// response is processed to the client application.
        /// </summary>
        public bool TransactionUpdateRequired { get; set; }

        /// <summary>
        /// The items of a transaction query response.
        /// </summary>
        public ReportingDataItem[] ReportingDataItems { get; set; }

        /// <summary>
        /// Network, gift and dynamic currency conversion details of the response.
        /// </summary>
        public string NetworkTransactionId { get; set; }

        public string NetworkLabel { get; set; }

        public string GiftPointsBalance { get; set; }

        public string GiftRewardLevel { get; set; }

        public string ForeignTransactionAmount { get; set; }

        public string ForeignCurrencyCode { get; set; }

        public string ConversionRate { get; set; }

        public string DCCRequested { get; set; }

        /// <summary>
        /// Member option for a response's Processor: it is filled from the whole event through
        /// the HostCompletedEventArgs to ProcessorDto map.
        /// </summary>
        public static void MapToProcessorResponse<TDestination>(IMemberConfigurationExpression<HostCompletedEventArgs, TDestination, ProcessorDto> opt)
        {
            opt.MapFrom(src => src);
        }

        /// <summary>
        /// Builds a multi-line summary for logs. It lists only the fields appended here; card
        /// number, token, expiry, EMV tags and the raw response never appear. Null strings print as
        /// empty brackets, for example "ApprovalNumber: []".
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("ExpressResponseCode: [{0}]{1}", ExpressResponseCode, Environment.NewLine);
            stringBuilder.AppendFormat("ExpressResponseMessage: [{0}]{1}", ExpressResponseMessage, Environment.NewLine);
            stringBuilder.AppendFormat("HostResponseCode: [{0}]{1}", HostResponseCode, Environment.NewLine);
            stringBuilder.AppendFormat("HostResponseMessage: [{0}]{1}", HostResponseMessage, Environment.NewLine);
            stringBuilder.AppendFormat("ApprovalNumber: [{0}]{1}", ApprovalNumber, Environment.NewLine);
            // The label reads TransactionDateTime, but the value comes from
            // HostTransactionDateTime.
            stringBuilder.AppendFormat("TransactionDateTime: [{0}]{1}", HostTransactionDateTime, Environment.NewLine);
            stringBuilder.AppendFormat("TransactionId: [{0}]{1}", TransactionId, Environment.NewLine);
            // The label reads ApprovedAmount, but the value comes from HostApprovedAmount. The
            // decimal is formatted with the current culture.
            stringBuilder.AppendFormat("ApprovedAmount: [{0}]{1}", HostApprovedAmount, Environment.NewLine);
            stringBuilder.AppendFormat("PaymentAccountId: [{0}]{1}", PaymentAccountId, Environment.NewLine);
            stringBuilder.AppendFormat("PaymentAccountReferenceNumber: [{0}]{1}", PaymentAccountReferenceNumber, Environment.NewLine);
            stringBuilder.AppendFormat("ReferenceNumber: [{0}]{1}", ReferenceNumber, Environment.NewLine);
            return stringBuilder.ToString();
        }
    }
}
