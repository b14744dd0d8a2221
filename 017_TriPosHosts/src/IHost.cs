using System;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Hosts
{
    /// <summary>
    /// Host interface definition.
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// Occurs when [host completed].
        /// </summary>
        event EventHandler<HostCompletedEventArgs> HostCompleted;

        /// <summary>
        /// Occurs when [host error].
        /// </summary>
        event EventHandler<HostErrorEventArgs> HostError;

        /// <summary>
        /// Gets the required emv tag.
        /// </summary>
        /// <value>The required emv tag.</value>
        EmvTag[] RequiredEmvTags { get; }

        /// <summary>
        /// Processes the passthrough asynchronous.
        /// </summary>
        /// <param name="passthroughMessage">The passthrough message.</param>
        /// <param name="testCertification">The test certification.</param>
        /// <returns>Task.</returns>
        Task ProcessPassthroughAsync(string passthroughMessage, TestModeDto testCertification);

        /// <summary>
        /// Processes the reversal asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        Task<ReversalResponseDto> ProcessReversalAsync(ReversalRequestDto request);

        /// <summary>
        /// Processes the void asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        Task<VoidResponseDto> ProcessVoidAsync(VoidRequestDto request);

        /// <summary>
        /// Gets the host status asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;HostStatusResponseDto&gt;.</returns>
        Task<HostStatusResponseDto> GetHostStatusAsync(HostStatusRequestDto request);

        /// <summary>
        /// Processes the offline approval as force asynchronous.
        /// </summary>
        /// <param name="cardForceOfflineRequestDto">The card force offline request dto.</param>
        /// <returns>Task&lt;CardForceOfflineResponseDto&gt;.</returns>
        Task<CardForceOfflineResponseDto> ProcessOfflineApprovalAsForceAsync(
            CardForceOfflineRequestDto cardForceOfflineRequestDto);

        /// <summary>
        /// Processes the payment account sale asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;PaymentAccountSaleResponseDto&gt;.</returns>
        Task<PaymentAccountSaleResponseDto> ProcessPaymentAccountSaleAsync(PaymentAccountSaleRequestDto request);

        /// <summary>
        /// Processes the payment account refund asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;PaymentAccountRefundResponseDto&gt;.</returns>
        Task<PaymentAccountRefundResponseDto> ProcessPaymentAccountRefundAsync(PaymentAccountRefundRequestDto request);
        /// <summary>
        /// Processes the payment account authorization asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;PaymentAccountAuthorizationResponseDto&gt;.</returns>
        Task<PaymentAccountAuthorizationResponseDto> ProcessPaymentAccountAuthorizationAsync(PaymentAccountAuthorizationRequestDto request);

        /// <summary>
        /// Processes the payment account delete asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;DeletePaymentAccountResponseDto&gt;.</returns>
        Task<DeletePaymentAccountResponseDto> ProcessPaymentAccountDeleteAsync(DeletePaymentAccountRequestDto request);

        /// <summary>
        /// Processes the payment account update asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;UpdatePaymentAccountNoCardDataResponseDto&gt;.</returns>
        Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessPaymentAccountUpdateAsync(UpdatePaymentAccountNoCardDataRequestDto request);

        /// <summary>
        /// Processes the forward sale asynchronous.
        /// </summary>
        /// <param name="hostData">The host data.</param>
        /// <returns>Task.</returns>
        Task<TransactionProcessResponse> ProcessForwardSaleAsync(HostData hostData);

        /// <summary>
        /// Processes the incremental authorization asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;IncrementalAuthorizationResponseDto&gt;.</returns>
        Task<IncrementalAuthorizationResponseDto> ProcessIncrementalAuthorizationAsync(IncrementalAuthorizationRequestDto request);

        /// <summary>
        /// Processes the transaction asynchronous.
        /// </summary>
        /// <param name="hostData">The host data.</param>
        /// <returns>Task.</returns>
        Task ProcessTransactionAsync(HostData hostData);

        /// <summary>
        /// Processes the transaction asynchronous.
        /// </summary>
        /// <param name="hostData">The host data.</param>
        /// <param name="pinPadCapability">The pin pad capability.</param>
        /// <returns>Task.</returns>
        Task ProcessTransactionAsync(HostData hostData, PinPadCapability pinPadCapability);

        /// <summary>
        /// Processes the create paymetric token asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;CreateTokenResponseDto&gt;.</returns>
        Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenWithTransIdRequestDto request);

        /// <summary>
        /// Processes the create paymetric token asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="cardData">The card data.</param>
        /// <returns>Task&lt;CreateTokenResponseDto&gt;.</returns>
        Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData);

        /// <summary>
        /// Processes the bin query asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="cardData">The card data.</param>
        /// <returns>Task&lt;BinQueryResponseDto&gt;.</returns>
        Task<BinQueryResponseDto> ProcessBinQueryAsync(BinQueryRequestDto request, CardData cardData);

        /// <summary>
        /// Processes the transaction update asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;TransactionUpdateResponseDto&gt;.</returns>
        Task<TransactionUpdateResponseDto> ProcessTransactionUpdateAsync(TransactionUpdateRequestDto request);
        /// <summary>
        /// Transforms the card data.
        /// </summary>
        /// <param name="inputCardData">The input card data.</param>
        /// <returns>EncryptedCardDataDto.</returns>
        EncryptedCardDataDto TransformCardData(CardData inputCardData);

        /// <summary>
        /// Processes the token sale.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;TokenSaleResponseDto&gt;.</returns>
        Task<TokenSaleResponseDto> ProcessTokenSaleAsync(TokenSaleRequestDto request);

        /// <summary>
        /// Processes the token authorization.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;TokenAuthorizationResponseDto&gt;.</returns>
        Task<TokenAuthorizationResponseDto> ProcessTokenAuthorizationAsync(TokenAuthorizationRequestDto request);

        /// <summary>
        /// Processes the token refund.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task&lt;TokenRefundResponseDto&gt;.</returns>
        Task<TokenRefundResponseDto> ProcessTokenRefundAsync(TokenRefundRequestDto request);
    }
}
