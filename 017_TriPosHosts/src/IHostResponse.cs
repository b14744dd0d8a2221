using System;
using System.Collections.Generic;
using TriPos.Hosts.Common;
using TriPos.Hosts.Express;
using TriPos.Shared.Common;

namespace TriPos.Hosts
{
    /// <summary>
    /// Interface IHostResponse
    /// </summary>
    public interface IHostResponse
    {
        /// <summary>
        /// Gets or sets the host approval number.
        /// </summary>
        /// <value>The host approval number.</value>
        string HostApprovalNumber { get; set; }

        /// <summary>
        /// Gets or sets the host approved amount.
        /// </summary>
        /// <value>The host approved amount.</value>
        decimal HostApprovedAmount { get; set; }

        /// <summary>
        /// Gets or sets the host card logo.
        /// </summary>
        /// <value>The host card logo.</value>
        string HostCardLogo { get; set; }

        /// <summary>
        /// Gets or sets the host card number masked.
        /// </summary>
        /// <value>The host card number masked.</value>
        string HostCardNumberMasked { get; set; }

        /// <summary>
        /// Gets or sets the host payment account identifier.
        /// </summary>
        /// <value>The host payment account identifier.</value>
        string HostPaymentAccountId { get; set; }

        /// <summary>
        /// Gets or sets the host payment account reference number.
        /// </summary>
        /// <value>The host payment account reference number.</value>
        string HostPaymentAccountReferenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the host payment brand.
        /// </summary>
        /// <value>The host payment brand.</value>
        string HostPaymentBrand { get; set; }

        /// <summary>
        /// Gets or sets the host raw response.
        /// </summary>
        /// <value>The host raw response.</value>
        string HostRawResponse { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [host request failed].
        /// </summary>
        /// <value><c>true</c> if [host request failed]; otherwise, <c>false</c>.</value>
        bool HostRequestFailed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [host request was approved].
        /// </summary>
        /// <value><c>true</c> if [host request was approved]; otherwise, <c>false</c>.</value>
        bool HostRequestWasApproved { get; set; }

        /// <summary>
        /// Gets or sets the HostResponseCode of a request in terms of TriPOS as opposed to GenericHost
        /// </summary>
        TriPosHostResponseCode TriPosHostResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the express response code.
        /// </summary>
        /// <value>The express response code.</value>
        string ExpressResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the express response message.
        /// </summary>
        /// <value>The express response message.</value>
        string ExpressResponseMessage { get; set; }

        /// <summary>
        /// Gets or sets the host response code.
        /// </summary>
        /// <value>The host response code.</value>
        string HostResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the host response message.
        /// </summary>
        /// <value>The host response message.</value>
        string HostResponseMessage { get; set; }

        /// <summary>
        /// Gets or sets the host transaction date time.
        /// </summary>
        /// <value>The host transaction date time.</value>
        DateTime HostTransactionDateTime { get; set; }

        /// <summary>
        /// Gets or sets the host transaction id.
        /// </summary>
        /// <value>The host transaction id.</value>
        string HostTransactionId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is approved.
        /// </summary>
        /// <value><c>true</c> if this instance is approved; otherwise, <c>false</c>.</value>
        bool IsApproved { get; set; }

        /// <summary>
        /// Gets or sets the log messages.
        /// </summary>
        /// <value>The log messages.</value>
        List<string> LogMessages { get; set; }

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        /// <value>The status code.</value>
        TransactionFlowStatus StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the reference number.
        /// </summary>
        /// <value>The reference number.</value>
        string HostReferenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the emv tags.
        /// </summary>
        /// <value>The emv tags.</value>
        TlvCollection EmvTags { get; set; }

        /// <summary>
        /// Gets or sets the balance amount.
        /// </summary>
        /// <value>The balance amount.</value>
        decimal BalanceAmount { get; set; }

        /// <summary>
        /// Gets or sets the balance currency code.
        /// </summary>
        /// <value>The balance currency code.</value>
        string BalanceCurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [trans update required].
        /// </summary>
        /// <value><c>true</c> if [trans update required]; otherwise, <c>false</c>.</value>
        /// <summary>
        /// Indicates whether or not Post Transaction Update (UPDT) should be called after this
        /// response is processed to the client application.
        /// </summary>
        bool TransactionUpdateRequired { get; set; }

        /// <summary>
        /// Gets or sets the name of the processor.
        /// </summary>
        /// <value>The name of the processor.</value>
        ProcessorName ProcessorName { get; set; }
    }
}
