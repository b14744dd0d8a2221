/*
 * Request and response shapes for operations on stored payment accounts: authorizing, creating
 * tokens, updating expiry or address without card data, refunding, deleting nothing here,
 * returning issuer script results for a transaction, and asking the PIN pad for a selection. Every
 * request derives from the shared request base, so it carries lane, terminal and request
 * identifiers. Every response derives from the shared response base. The authorization pair reuses
 * the sale request and response unchanged, and the refund request derives its own total.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using TriPos.Shared.Common;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Inherits every sale field, including the total that adds transaction, convenience fee and
    /// tip, so an authorization is built exactly like a sale.
    /// </summary>
    public class PaymentAccountAuthorizationRequestDto : PaymentAccountSaleRequestDto
    {
        public PaymentAccountAuthorizationRequestDto()
        {
        }
    }
    /// <summary>
    /// The token provider is an int on this request, but the response below reports it as a string.
    /// </summary>
    public class CreateTokenRequestDto : RequestBaseDto
    {
        public string VaultId { get; set; }

        public string TokenId { get; set; }

        /// <summary>
        /// Kept as a plain int, so an unset value reads as 0.
        /// </summary>
        public int TokenProvider { get; set; }

        public bool InvokeManualEntry { get; set; }

        public CreateTokenRequestDto()
        {
        }
    }
    /// <summary>
    /// Returns the cardholder's action and any text entered at the PIN pad.
    /// </summary>
    public class InputResponseDto : BaseResponseDto
    {
        public CardholderAction CardholderAction { get; set; }

        public string InputText { get; set; }
    }
    /// <summary>
    /// Sends the issuer script results, as a TLV collection, back for the transaction whose id is
    /// given.
    /// </summary>
    public class TransactionUpdateRequestDto : RequestBaseDto
    {
        public string TransactionId { get; set; }

        public TlvCollection IssuerScriptResults { get; set; }

        public TransactionUpdateRequestDto()
        {
        }
    }
    public class TransactionUpdateResponseDto : BaseResponseDto
    {
    }
    /// <summary>
    /// Pairs an update kind with its data as a string.
    /// </summary>
    public class UpdateDetail
    {
        public UpdateType UpdateType { get; set; }

        public string UpdateData { get; set; }
    }
    /// <summary>
    /// Changes a stored account's expiry or address by its id or reference number without reading a
    /// card. Month and year are separate strings here, unlike the single expiration date on the
    /// card model.
    /// </summary>
    public class UpdatePaymentAccountNoCardDataRequestDto : RequestBaseDto
    {
        public AddressDto Address { get; set; }

        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public string PaymentAccountId { get; set; }

        public string PaymentAccountReferenceNumber { get; set; }

        public UpdatePaymentAccountNoCardDataRequestDto()
        {
        }
    }
    public class PaymentAccountRefundResponseDto : BaseResponseDto
    {
        public decimal ConvenienceFeeAmount { get; set; }

        public string PaymentAccountId { get; set; }

        public string PaymentAccountReferenceNumber { get; set; }

        public string CardLogo { get; set; }

        public string TerminalId { get; set; }

        public decimal TotalAmount { get; set; }

        public string ReferenceNumber { get; set; }
    }
    public class PaymentAccountAuthorizationResponseDto : PaymentAccountSaleResponseDto
    {
    }
    /// <summary>
    /// Refund against a stored account. It has no tip field, so its total differs from the sale
    /// request's.
    /// </summary>
    public class PaymentAccountRefundRequestDto : RequestBaseDto
    {
        public decimal ConvenienceFeeAmount { get; set; }

        public string PaymentAccountId { get; set; }

        public decimal TransactionAmount { get; set; }

        public RequestConfigurationDto Configuration { get; set; }

        public string ClerkNumber { get; set; }

        public string ReferenceNumber { get; set; }

        public string ShiftId { get; set; }

        public string TicketNumber { get; set; }

        /// <summary>
        /// Adds only the transaction amount and convenience fee: 10.00 plus 1.50 gives 11.50. The
        /// result is computed on each read, so it cannot be set directly.
        /// </summary>
        public decimal TotalAmount
        {
            get { return TransactionAmount + ConvenienceFeeAmount; }
        }

        public PaymentAccountRefundRequestDto()
        {
        }
    }
    /// <summary>
    /// Creates a token from an earlier transaction by its id rather than from a fresh card read.
    /// </summary>
    public class CreateTokenWithTransIdRequestDto : CreateTokenRequestDto
    {
        public string TransactionId { get; set; }
    }
    /// <summary>
    /// Returns the tokenized card's masked details next to the token id. Expiry is split into month
    /// and year strings.
    /// </summary>
    public class CreateTokenResponseDto : BaseResponseDto
    {

        public string AccountNumber { get; set; }

        public string BinValue { get; set; }
        
        public string CardHolderName { get; set; }

        public string CardLogo { get; set; }

        public TransactionDataEntryModeDto? EntryMode { get; set; }

        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public string TokenId { get; set; }

        public string TokenProvider { get; set; }
    }
    public class UpdatePaymentAccountNoCardDataResponseDto : BaseResponseDto
    {
        public string BinValue { get; set; }
        
        public string CardLogo { get; set; }
        
        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public string PaymentAccountId { get; set; }

        public string PaymentAccountReferenceNumber { get; set; }

        public string TerminalId { get; set; }

        public string AccountNumber { get; set; }
    }
    /// <summary>
    /// Asks the PIN pad to show text, multi-line text or options and to return the chosen item.
    /// Options is a single string.
    /// </summary>
    public class PinPadSelectionRequestDto : RequestBaseDto
    {
        public string Text { get; set; }
        
        public string MultiLineText { get; set; }

        public string Options { get; set; }

        public bool DisplayTimedMessage { get; set; }

        public PinPadSelectionRequestDto()
        {
        }
    }
    /// <summary>
    /// Index of the option chosen on the PIN pad.
    /// </summary>
    public class SelectionResponseDto : BaseResponseDto
    {
        public int SelectionIndex { get; set; }
    }
}
