/*
 * Implements IHost and raises HostCompleted and HostError through two protected helpers.
 * PaymentGatewayHostFactory passes a new instance of this class to StranglerHost as its first
 * host. StranglerHost forwards handler subscriptions for both events to it and sends request calls
 * to the legacy host. A handler attached through StranglerHost is therefore reached when this
 * class raises an event, and also when the legacy host does.
 */
using System;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Hosts.PaymentGatewayHost
{
    public class PaymentGatewayHost : IHost
    {
        public EmvTag[] RequiredEmvTags
        {
            get => throw new NotImplementedException();
        }

        /// <summary>
        /// Handlers may be attached directly or through StranglerHost's add accessor, which
        /// subscribes them here. A null delegate means no handler is attached.
        /// </summary>
        public event EventHandler<HostCompletedEventArgs> HostCompleted;
        /// <summary>
        /// Filled the same way as HostCompleted; OnHostError invokes it before its own
        /// connection-error check.
        /// </summary>
        public event EventHandler<HostErrorEventArgs> HostError;

        public Task<HostStatusResponseDto> GetHostStatusAsync(HostStatusRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<BinQueryResponseDto> ProcessBinQueryAsync(BinQueryRequestDto request, CardData cardData)
        {
            throw new NotImplementedException();
        }

        public Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenWithTransIdRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData)
        {
            throw new NotImplementedException();
        }

        public Task<TransactionProcessResponse> ProcessForwardSaleAsync(HostData hostData)
        {
            throw new NotImplementedException();
        }

        public Task<IncrementalAuthorizationResponseDto> ProcessIncrementalAuthorizationAsync(IncrementalAuthorizationRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<CardForceOfflineResponseDto> ProcessOfflineApprovalAsForceAsync(CardForceOfflineRequestDto cardForceOfflineRequestDto)
        {
            throw new NotImplementedException();
        }

        public Task ProcessPassthroughAsync(string passthroughMessage, TestModeDto testCertification)
        {
            throw new NotImplementedException();
        }

        public Task<PaymentAccountAuthorizationResponseDto> ProcessPaymentAccountAuthorizationAsync(PaymentAccountAuthorizationRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<DeletePaymentAccountResponseDto> ProcessPaymentAccountDeleteAsync(DeletePaymentAccountRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<PaymentAccountRefundResponseDto> ProcessPaymentAccountRefundAsync(PaymentAccountRefundRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<PaymentAccountSaleResponseDto> ProcessPaymentAccountSaleAsync(PaymentAccountSaleRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessPaymentAccountUpdateAsync(UpdatePaymentAccountNoCardDataRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<ReturnResponseDto> ProcessReturnAsync(ReturnRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<ReversalResponseDto> ProcessReversalAsync(ReversalRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<TokenAuthorizationResponseDto> ProcessTokenAuthorizationAsync(TokenAuthorizationRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<TokenRefundResponseDto> ProcessTokenRefundAsync(TokenRefundRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<TokenSaleResponseDto> ProcessTokenSaleAsync(TokenSaleRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task ProcessTransactionAsync(HostData hostData)
        {
            throw new NotImplementedException();
        }

        public Task ProcessTransactionAsync(HostData hostData, PinPadCapability pinPadCapability)
        {
            throw new NotImplementedException();
        }

        public Task<TransactionQueryResponseDto> ProcessTransactionQueryAsync(TransactionQueryRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<TransactionUpdateResponseDto> ProcessTransactionUpdateAsync(TransactionUpdateRequestDto request)
        {
            throw new NotImplementedException();
        }

        public Task<VoidResponseDto> ProcessVoidAsync(VoidRequestDto request)
        {
            throw new NotImplementedException();
        }

        public EncryptedCardDataDto TransformCardData(CardData inputCardData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The null-conditional call reads the delegate once, so with no handlers nothing happens
        /// and no NullReferenceException occurs. The sender is this instance, not a StranglerHost
        /// that may wrap it.
        /// </summary>
        protected void OnHostCompleted(HostCompletedEventArgs hostCompletedEventArgs)
        {
            HostCompleted?.Invoke(this, hostCompletedEventArgs);
        }

        /// <summary>
        /// Handlers run synchronously and finish before the connection-error check. If the argument
        /// is null, the handlers receive null and the property read below throws
        /// NullReferenceException.
        /// </summary>
        protected void OnHostError(HostErrorEventArgs hostErrorEventArgs)
        {
            HostError?.Invoke(this, hostErrorEventArgs);
            // Only connection errors go on to the EnvironmentUtility.IsCloud call; for any other
            // error the method ends once the handlers return.
            if (hostErrorEventArgs.IsHostConnectionError)
            {
                EnvironmentUtility.IsCloud();
            }
        }
    }
}
