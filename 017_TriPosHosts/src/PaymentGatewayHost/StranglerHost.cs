/*
 * Presents two IHost instances as one. Request methods and RequiredEmvTags are answered by the
 * legacy host, while handlers for both events are subscribed on both hosts. A caller that attaches
 * a handler here hears completions and errors from either host, yet every request in this class
 * goes to the legacy host. Neither constructor argument is checked for null: a null host fails
 * when it is first used, in an event accessor or a forwarded call.
 */
using System;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Hosts.PaymentGatewayHost
{
    public class StranglerHost : IHost
    {
        /// <summary>
        /// Used only by the HostCompleted and HostError accessors.
        /// </summary>
        private readonly IHost _paymentGatewayHost;
        /// <summary>
        /// Receives every request call and the RequiredEmvTags lookup.
        /// </summary>
        private readonly IHost _legacyHost;

        public StranglerHost(IHost paymentGatewayHost, IHost legacyHost)
        {
            _paymentGatewayHost = paymentGatewayHost;
            _legacyHost = legacyHost;
        }

        public EmvTag[] RequiredEmvTags => _legacyHost.RequiredEmvTags;

        /// <summary>
        /// No delegate is stored in this wrapper; each handler lives on the inner hosts. Adding the
        /// same handler twice subscribes it twice on each host, and it is then invoked twice per
        /// event from that host.
        /// </summary>
        public event EventHandler<HostCompletedEventArgs> HostCompleted
        {
            add
            {
                // The gateway host is subscribed first. If that add throws, the legacy host is
                // never subscribed.
                _paymentGatewayHost.HostCompleted += value;
                _legacyHost.HostCompleted += value;
            }
            // Removal mirrors add, so unsubscribing through the wrapper detaches the handler from
            // both hosts. On the gateway host, whose events are field-like, removing a handler
            // that was never added changes nothing.
            remove
            {
                _paymentGatewayHost.HostCompleted -= value;
                _legacyHost.HostCompleted -= value;
            }
        }

        /// <summary>
        /// Same fan-out as HostCompleted. A handler attached here also runs when
        /// PaymentGatewayHost.OnHostError raises the event.
        /// </summary>
        public event EventHandler<HostErrorEventArgs> HostError
        {
            add
            {
                _paymentGatewayHost.HostError += value;
                _legacyHost.HostError += value;
            }
            remove
            {
                _paymentGatewayHost.HostError -= value;
                _legacyHost.HostError -= value;
            }
        }

        /// <summary>
        /// This and each request method below return the legacy host's task unchanged, without
        /// await. A synchronous throw from the legacy host therefore propagates straight out of
        /// this call, and faults or cancellations inside the task reach the caller as the legacy
        /// host produced them.
        /// </summary>
        public Task<HostStatusResponseDto> GetHostStatusAsync(HostStatusRequestDto request)
        {
            return _legacyHost.GetHostStatusAsync(request);
        }

        public Task<BinQueryResponseDto> ProcessBinQueryAsync(BinQueryRequestDto request, CardData cardData)
        {
            return _legacyHost.ProcessBinQueryAsync(request, cardData);
        }

        public Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenWithTransIdRequestDto request)
        {
            return _legacyHost.ProcessCreatePaymetricTokenAsync(request);
        }

        /// <summary>
        /// C# picks the overload by argument types, and each overload forwards to the matching
        /// overload on the legacy host.
        /// </summary>
        public Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData)
        {
            return _legacyHost.ProcessCreatePaymetricTokenAsync(request, cardData);
        }

        public Task<TransactionProcessResponse> ProcessForwardSaleAsync(HostData hostData)
        {
            return _legacyHost.ProcessForwardSaleAsync(hostData);
        }

        public Task<IncrementalAuthorizationResponseDto> ProcessIncrementalAuthorizationAsync(IncrementalAuthorizationRequestDto request)
        {
            return _legacyHost.ProcessIncrementalAuthorizationAsync(request);
        }

        public Task<CardForceOfflineResponseDto> ProcessOfflineApprovalAsForceAsync(CardForceOfflineRequestDto cardForceOfflineRequestDto)
        {
            return _legacyHost.ProcessOfflineApprovalAsForceAsync(cardForceOfflineRequestDto);
        }

        /// <summary>
        /// Returns a non-generic Task, so the caller learns only of completion or failure.
        /// </summary>
        public Task ProcessPassthroughAsync(string passthroughMessage, TestModeDto testCertification)
        {
            return _legacyHost.ProcessPassthroughAsync(passthroughMessage, testCertification);
        }

        public Task<PaymentAccountAuthorizationResponseDto> ProcessPaymentAccountAuthorizationAsync(PaymentAccountAuthorizationRequestDto request)
        {
            return _legacyHost.ProcessPaymentAccountAuthorizationAsync(request);
        }

        public Task<DeletePaymentAccountResponseDto> ProcessPaymentAccountDeleteAsync(DeletePaymentAccountRequestDto request)
        {
            return _legacyHost.ProcessPaymentAccountDeleteAsync(request);
        }

        public Task<PaymentAccountRefundResponseDto> ProcessPaymentAccountRefundAsync(PaymentAccountRefundRequestDto request)
        {
            return _legacyHost.ProcessPaymentAccountRefundAsync(request);
        }

        public Task<PaymentAccountSaleResponseDto> ProcessPaymentAccountSaleAsync(PaymentAccountSaleRequestDto request)
        {
            return _legacyHost.ProcessPaymentAccountSaleAsync(request);
        }

        public Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessPaymentAccountUpdateAsync(UpdatePaymentAccountNoCardDataRequestDto request)
        {
            return _legacyHost.ProcessPaymentAccountUpdateAsync(request);
        }

        public Task<ReturnResponseDto> ProcessReturnAsync(ReturnRequestDto request)
        {
            return _legacyHost.ProcessReturnAsync(request);
        }

        public Task<ReversalResponseDto> ProcessReversalAsync(ReversalRequestDto request)
        {
            return _legacyHost.ProcessReversalAsync(request);
        }

        public Task<TokenAuthorizationResponseDto> ProcessTokenAuthorizationAsync(TokenAuthorizationRequestDto request)
        {
            return _legacyHost.ProcessTokenAuthorizationAsync(request);
        }

        public Task<TokenRefundResponseDto> ProcessTokenRefundAsync(TokenRefundRequestDto request)
        {
            return _legacyHost.ProcessTokenRefundAsync(request);
        }

        public Task<TokenSaleResponseDto> ProcessTokenSaleAsync(TokenSaleRequestDto request)
        {
            return _legacyHost.ProcessTokenSaleAsync(request);
        }

        public Task ProcessTransactionAsync(HostData hostData)
        {
            return _legacyHost.ProcessTransactionAsync(hostData);
        }

        /// <summary>
        /// Keeps the PinPadCapability argument by calling the two-argument overload, rather than
        /// the one-argument form above.
        /// </summary>
        public Task ProcessTransactionAsync(HostData hostData, PinPadCapability pinPadCapability)
        {
            return _legacyHost.ProcessTransactionAsync(hostData, pinPadCapability);
        }

        public Task<TransactionQueryResponseDto> ProcessTransactionQueryAsync(TransactionQueryRequestDto request)
        {
            return _legacyHost.ProcessTransactionQueryAsync(request);
        }

        public Task<TransactionUpdateResponseDto> ProcessTransactionUpdateAsync(TransactionUpdateRequestDto request)
        {
            return _legacyHost.ProcessTransactionUpdateAsync(request);
        }

        public Task<VoidResponseDto> ProcessVoidAsync(VoidRequestDto request)
        {
            return _legacyHost.ProcessVoidAsync(request);
        }

        /// <summary>
        /// Runs synchronously; the legacy host's result or exception is passed back directly.
        /// </summary>
        public EncryptedCardDataDto TransformCardData(CardData inputCardData)
        {
            return _legacyHost.TransformCardData(inputCardData);
        }
    }
}
