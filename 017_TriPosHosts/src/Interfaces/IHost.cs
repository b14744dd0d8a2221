using System;
using System.Threading.Tasks;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Interfaces
{
    /// <summary>
    /// Interface for the Host class to use.
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// Raised by the host when a request completes, separately from the value the async methods
        /// return.
        /// </summary>
        event EventHandler<HostCompletedEventArgs> HostCompleted;
        /// <summary>
        /// Raised when the host reports an error.
        /// </summary>
        event EventHandler<HostErrorEventArgs> HostError;
        /// <summary>
        /// Array of required EMV tags that must be added to a chip card transaction request
        /// </summary>
        EmvTag[] RequiredEmvTags { get; }
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessPassthrough method
        /// </summary>
        /// <param name="passthroughMessage"></param>
        /// <param name="testCertification"></param>
        /// <returns></returns>
        Task ProcessPassthroughAsync(string passthroughMessage, TestModeDto testCertification);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessReversal method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<ReversalResponseDto> ProcessReversalAsync(ReversalRequestDto request);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessVoid method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<VoidResponseDto> ProcessVoidAsync(VoidRequestDto request);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessHostStatus method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<HostStatusResponseDto> GetHostStatusAsync(HostStatusRequestDto request);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessOfflineApprovalAsForce method
        /// </summary>
        /// <param name="cardForceOfflineRequestDto"></param>
        /// <returns></returns>
        Task<CardForceOfflineResponseDto> ProcessOfflineApprovalAsForceAsync(CardForceOfflineRequestDto cardForceOfflineRequestDto);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessPaymentAccountSale method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<PaymentAccountSaleResponseDto> ProcessPaymentAccountSaleAsync(PaymentAccountSaleRequestDto request);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessPaymentAccountRefund method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<PaymentAccountRefundResponseDto> ProcessPaymentAccountRefundAsync(PaymentAccountRefundRequestDto request);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessPaymentAccountAuthorization method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<PaymentAccountAuthorizationResponseDto> ProcessPaymentAccountAuthorizationAsync(PaymentAccountAuthorizationRequestDto request);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessPaymentAccountDelete method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<DeletePaymentAccountResponseDto> ProcessPaymentAccountDeleteAsync(DeletePaymentAccountRequestDto request);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessPaymentAccountUpdate method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessPaymentAccountUpdateAsync(UpdatePaymentAccountNoCardDataRequestDto request);
        /// <summary>
        /// Sends the sale described by the host data and returns the result directly, unlike
        /// ProcessTransactionAsync, which returns no value.
        /// </summary>
        Task<TransactionProcessResponse> ProcessForwardSaleAsync(Common.HostData hostData);
        /// <summary>
        /// Exposes the Express (Welsavo.PaymentsSync) ProcessIncrementalAuthorization method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<IncrementalAuthorizationResponseDto> ProcessIncrementalAuthorizationAsync(IncrementalAuthorizationRequestDto request);
        /// <summary>
        /// Processes the transaction based on Command:
        /// Sale: Process Sale
        /// Refund: Process Refund
        /// Void: Process Void
        /// ReturnOrderID: Process ReturnOrder
        /// ReturnMultiple: Process ReturnMultiple
        /// OrderToInvoice: Process OrderToInvoice
        /// OrderStatus: Process OrderStatus
        /// ReturnByOriginalOrder: Process ReturnByOriginalOrder
        /// ServiceOnly: Process AccountService
        /// AccountVerify: Process AccountVerify
        /// CaptureOnly: Process CaptureOnly
        /// AccountRegister: Process AccountRegister
        /// AccountUpdate: Process AccountUpdate
        /// AccountDelete: Process AccountDelete
        /// PassThrough: Process PassThrough
        /// Status: Process Status
        /// ReversalOnly: Process ReversalOnly
        /// PaymentAccountSale: Process PaymentAccountSale
        /// PaymentAccountRefund: Process PaymentAccountRefund
        /// PaymentAccountAuthorization: Process PaymentAccountAuthorization
        /// PaymentAccountDelete: Process PaymentAccountDelete
        /// PaymentAccountUpdate: Process PaymentAccountUpdate
        /// ForceOfflineTransaction: Process ForceOfflineTransaction
        /// IncrementalAuthorization: Process IncrementalAuthorization
        /// TransactionUpdate: Process TransactionUpdate
        /// CreatePaymentAccountFromPan: Process CreatePaymentAccountFromPan
        /// BinQuery: Process BinQuery
        /// TokenSale: Process TokenSale
        /// TokenAuthorization: Process TokenAuthorization
        /// TokenRefund: Process TokenRefund
        /// Return: Process Return
        /// TransactionQuery: Process TransactionQuery
        /// </summary>
        Task ProcessTransactionAsync(Common.HostData hostData);
        /// <summary>
        /// Same dispatch by Command as the overload above, with the terminal's PIN pad capability
        /// also supplied.
        /// </summary>
        Task ProcessTransactionAsync(Common.HostData hostData, PinPadCapability pinPadCapability);
        /// <summary>
        /// Exposes the Express (Welsavo.TriPos.Express.Contracts) CreateToken method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenWithTransIdRequestDto request);
        /// <summary>
        /// Exposes the Express (Welsavo.TriPos.Express.Contracts) CreatePaymetricToken method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cardData"></param>
        /// <returns></returns>
        Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData);
        /// <summary>
        /// Exposes the Express (Welsavo.TriPos.Express.Contracts) BinQuery method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cardData"></param>
        /// <returns></returns>
        Task<BinQueryResponseDto> ProcessBinQueryAsync(BinQueryRequestDto request, CardData cardData);
        /// <summary>
        /// Exposes the Express (Welsavo.TriPos.Express.Contracts) TransactionUpdate method
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<TransactionUpdateResponseDto> ProcessTransactionUpdateAsync(TransactionUpdateRequestDto request);
        /// <summary>
        /// Turns terminal card data into the encrypted form sent to the host; this call is
        /// synchronous.
        /// </summary>
        EncryptedCardDataDto TransformCardData(CardData inputCardData);
        /// <summary>
        /// Sale charged against a stored token rather than card data.
        /// </summary>
        Task<TokenSaleResponseDto> ProcessTokenSaleAsync(TokenSaleRequestDto request);
        /// <summary>
        /// Authorization against a stored token.
        /// </summary>
        Task<TokenAuthorizationResponseDto> ProcessTokenAuthorizationAsync(TokenAuthorizationRequestDto request);
        /// <summary>
        /// Refund to a stored token.
        /// </summary>
        Task<TokenRefundResponseDto> ProcessTokenRefundAsync(TokenRefundRequestDto request);
        /// <summary>
        /// Return processed as its own request, matching the Return command listed above.
        /// </summary>
        Task<ReturnResponseDto> ProcessReturnAsync(ReturnRequestDto request);
        /// <summary>
        /// Looks up earlier transactions at the host.
        /// </summary>
        Task<TransactionQueryResponseDto> ProcessTransactionQueryAsync(TransactionQueryRequestDto request);
    }
}
