/*
 * Abstract base for payment host drivers. It declares the request operations a concrete host must
 * implement and keeps the EMV tags needed at transaction start and a connection-status object
 * given to its constructor. Subclasses report outcomes through OnHostCompleted and OnHostError,
 * which raise the matching events and write certification log lines. An error flagged as a
 * connection error also marks the status object offline, except in the cloud.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts
{
    /// <summary>
    /// Class Host.
    /// Implements the <see cref="TriPos.Hosts.Interfaces.IHost" />
    /// </summary>
    /// <seealso cref="TriPos.Hosts.Interfaces.IHost" />
    public abstract class Host : IHost
    {
        /// <summary>
        /// The required EMV tags
        /// </summary>
        private readonly EmvTag[] requiredEmvTags;

        /// <summary>
        /// The host connection status
        /// </summary>
        protected HostConnectionStatus hostConnectionStatus;

        /// <summary>
        /// Occurs when the host completed.
        /// </summary>
        public event EventHandler<HostCompletedEventArgs> HostCompleted;

        /// <summary>
        /// Occurs when there is a host error.
        /// </summary>
        public event EventHandler<HostErrorEventArgs> HostError;

        /// <summary>
        /// Gets an array of triPOS EMV tags that are required by this host at the start of a framework transaction.
        /// </summary>
        /// <value>The required EMV tags.</value>
        public EmvTag[] RequiredEmvTags
        {
            get
            {
                // Returns the stored array itself, so callers can change its elements; it is null
                // when the host was built with the single-argument constructor.
                return requiredEmvTags;
            }
        }

        #region requests
        /// <summary>
        /// Records the pin pad capability on the caller's hostData before handing off to the
        /// abstract overload, so the subclass reads it from hostData; a null hostData throws here.
        /// </summary>
        public virtual Task ProcessTransactionAsync(HostData hostData, PinPadCapability pinPadCapability)
        {
            hostData.PinPadCapability = pinPadCapability;
            return ProcessTransactionAsync(hostData);
        }

        public abstract Task<ReversalResponseDto> ProcessReversalAsync(ReversalRequestDto request);
        public abstract Task<CardForceOfflineResponseDto> ProcessOfflineApprovalAsForceAsync(CardForceOfflineRequestDto cardForceOfflineRequestDto);
        public abstract Task<PaymentAccountSaleResponseDto> ProcessPaymentAccountSaleAsync(PaymentAccountSaleRequestDto request);
        public abstract Task<PaymentAccountRefundResponseDto> ProcessPaymentAccountRefundAsync(PaymentAccountRefundRequestDto request);
        public abstract Task<PaymentAccountAuthorizationResponseDto> ProcessPaymentAccountAuthorizationAsync(PaymentAccountAuthorizationRequestDto request);
        /// <summary>
        /// Target of the two-argument overload above, which fills in PinPadCapability first.
        /// </summary>
        public abstract Task ProcessTransactionAsync(HostData hostData);
        public abstract Task<VoidResponseDto> ProcessVoidAsync(VoidRequestDto request);
        public abstract Task<TransactionProcessResponse> ProcessForwardSaleAsync(HostData hostData);
        public abstract Task<DeletePaymentAccountResponseDto> ProcessPaymentAccountDeleteAsync(DeletePaymentAccountRequestDto request);
        public abstract Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessPaymentAccountUpdateAsync(UpdatePaymentAccountNoCardDataRequestDto request);
        public abstract Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenWithTransIdRequestDto request);
        public abstract Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData);
        public abstract Task<BinQueryResponseDto> ProcessBinQueryAsync(BinQueryRequestDto request, CardData cardData);
        public abstract Task<IncrementalAuthorizationResponseDto> ProcessIncrementalAuthorizationAsync(IncrementalAuthorizationRequestDto request);
        public abstract Task ProcessPassthroughAsync(string passthroughMessage, TestModeDto testCertification);
        public abstract Task<HostStatusResponseDto> GetHostStatusAsync(HostStatusRequestDto request);
        public abstract Task<TransactionUpdateResponseDto> ProcessTransactionUpdateAsync(TransactionUpdateRequestDto request);
        /// <summary>
        /// Unlike the other abstract members, this one runs synchronously and returns its result
        /// directly rather than a Task.
        /// </summary>
        public abstract EncryptedCardDataDto TransformCardData(CardData inputCardData);
        public abstract Task<TokenSaleResponseDto> ProcessTokenSaleAsync(TokenSaleRequestDto request);
        public abstract Task<TokenAuthorizationResponseDto> ProcessTokenAuthorizationAsync(TokenAuthorizationRequestDto request);
        public abstract Task<TokenRefundResponseDto> ProcessTokenRefundAsync(TokenRefundRequestDto request);
        public abstract Task<ReturnResponseDto> ProcessReturnAsync(ReturnRequestDto request);
        public abstract Task<TransactionQueryResponseDto> ProcessTransactionQueryAsync(TransactionQueryRequestDto request);
        #endregion

        #region constructors
        /// <summary>
        /// Leaves requiredEmvTags unset, so RequiredEmvTags returns null for hosts built only
        /// through this constructor.
        /// </summary>
        protected Host(HostConnectionStatus hostConnectionStatus)
        {
            this.hostConnectionStatus = hostConnectionStatus;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Host"/> class.
        /// </summary>
        /// <param name="requiredEmvTags">The required emv tags.</param>
        /// <param name="hostConnectionStatus">The status of the host connection.</param>
        protected Host(EmvTag[] requiredEmvTags, HostConnectionStatus hostConnectionStatus)
            : this(hostConnectionStatus)
        {
            // Runs after the chained constructor has stored the connection status; the array is
            // kept as passed, including null.
            this.requiredEmvTags = requiredEmvTags;
        }
        #endregion

        #region methods here
        /// <summary>
        /// Raises the <see cref="HostCompleted" /> event.
        /// </summary>
        /// <param name="hostCompletedEventArgs">The <see cref="HostCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnHostCompleted(HostCompletedEventArgs hostCompletedEventArgs)
        {
            // The null check keeps raising the event with no subscribers from throwing; the
            // certification log line is written either way.
            if (HostCompleted != null)
            {
                // Handlers run synchronously on the caller's thread; if one throws, the log line
                // below is skipped and the exception reaches the subclass.
                HostCompleted(this, hostCompletedEventArgs);
            }

            Log.Certification("Received a response from the host.");
        }

        /// <summary>
        /// Raises the <see cref="HostError"/> event
        /// </summary>
        /// <param name="hostErrorEventArgs">The <see cref="HostErrorEventArgs"/> instance containing the event data.</param>
        protected void OnHostError(HostErrorEventArgs hostErrorEventArgs)
        {
            if (HostError != null)
            {
                HostError(this, hostErrorEventArgs);
            }

            Log.Certification("Received an error from the host.");

            // This check runs after the handlers, so during HostError handling the status still
            // reads online.
            if (hostErrorEventArgs.IsHostConnectionError)
            {
                // In the cloud the online flag is left unchanged, yet the offline certification
                // line below is still logged.
                if (!EnvironmentUtility.IsCloud())
                {
                    // Nothing in this class sets IsOnline back to true, so restoring it is left to
                    // other holders of this status object.
                    hostConnectionStatus.IsOnline = false;
                }

                Log.Certification("triPOS is offline.");
            }
        }
        #endregion
    }
}
