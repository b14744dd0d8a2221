/*
 * Answers host calls from local rules alone. Request entry points run the same transaction
 * processors as the Express host, each with a new mapper, and dispose them after use.
 * ProcessTransactionAsync builds one reply from the HostData amount, reports it synchronously
 * through OnHostCompleted or OnHostError and returns a completed task. Passthrough messages get
 * fixed XML replies, and card data transformation is handed to a freshly built ExpressHost. The
 * class itself keeps only the master configuration.
 */
using System;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Hosts.Express;
using TriPos.Hosts.Express.TransactionProcessors;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Test
{
    /// <summary>
    /// The host of the "Null" driver: it answers every request locally and makes no network call.
    /// Requests go through the same transaction processors as the Express host; the reply is
    /// chosen by the total amount: below 10.00 approved, below 20.00 declined, below 30.00
    /// duplicate, below 40.00 partially approved (half the amount), 1000.00 or more a host error,
    /// otherwise an unknown result. Requests without an amount (host status, tokens, payment
    /// accounts) are approved; the host status answers ONLINE.
    /// </summary>
    public class NullHost : Host
    {
        /// <summary>
        /// Used to build the ExpressHost for card data transformation and passed to the forward
        /// sale processor.
        /// </summary>
        private readonly MasterConfig masterConfig;

        /// <summary>
        /// Passes the base Host a fixed list of EMV tags together with the shared connection
        /// status.
        /// </summary>
        public NullHost(MasterConfig masterConfig, HostConnectionStatus hostConnectionStatus)
            : base(new[]
            {
                EmvTag.AmountAuthorisedNumeric,
                EmvTag.AmountOtherNumeric,
                EmvTag.ApplicationCryptogram,
                EmvTag.ApplicationInterchangeProfile,
                EmvTag.ApplicationTransactionCounter,
                EmvTag.CryptogramInformationData,
                EmvTag.IssuerApplicationData,
                EmvTag.TerminalCountryCode,
                EmvTag.TerminalVerificationResults,
                EmvTag.TransactionCurrencyCode,
                EmvTag.TransactionDate,
                EmvTag.TransactionType,
                EmvTag.UnpredictableNumber
            }, hostConnectionStatus)
        {
            this.masterConfig = masterConfig;
        }

        public override Task ProcessTransactionAsync(HostData hostData)
        {
            // Logs type and amount with the host data attached, before any reply is chosen.
            Log.Trace($"NullHost received a transaction type of [{hostData.TransactionType}] and a total amount of [{hostData.TotalAmount}]", hostData);

            // Built as a full approval first; the branches below overwrite only what differs. A
            // health check gets the ONLINE message. TransactionId is a 17-digit local timestamp
            // down to milliseconds, so calls in the same millisecond share one. The masked card is
            // twelve asterisks plus the last four digits: an account ending 1234 gives
            // ************1234, and an account shorter than four characters or null gives null.
            // PaymentAccountId comes from the request; a new GUID is made only for CreateToken
            // without one.
            var approved = new HostCompletedEventArgs
            {
                TriPosHostResponseCode = TriPosHostResponseCode.Approved,
                ExpressResponseCode = ((int)ResponseCode.Approved).ToString(),
                ExpressResponseMessage = hostData.TransactionType == TransactionType.HealthCheck ? "ONLINE" : "NULL EXPRESS APPROVED",
                ApprovalNumber = "0NULL0",
                HostApprovedAmount = hostData.TotalAmount,
                HostResponseCode = "00",
                HostResponseMessage = "NULL HOST AP",
                HostTransactionDateTime = DateTime.Now,
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                ReferenceNumber = hostData.ReferenceNumber,
                HostCardNumberMasked = hostData.AccountNumber?.Length >= 4 ? "************" + hostData.AccountNumber.Substring(hostData.AccountNumber.Length - 4) : null,
                PaymentAccountId = hostData.PaymentAccount?.PaymentAccountId ?? (hostData.TransactionType == TransactionType.CreateToken ? Guid.NewGuid().ToString() : null),
                PaymentAccountReferenceNumber = hostData.PaymentAccount?.PaymentAccountReferenceNumber,
                HostRawResponse = "NULL HOST RAW RESPONSE"
            };

            // Checked in this order: an amount such as 9.99 is approved as built, 1000.00 and
            // above raise a host error, and everything between gets a non-approval or partial
            // result.
            if (hostData.TotalAmount < 10.00m)
            {
                OnHostCompleted(approved);
            }
            else if (hostData.TotalAmount >= 1000.00m)
            {
                // A host error is raised instead of a completion, so no response codes or approval
                // fields reach the caller.
                OnHostError(new HostErrorEventArgs { HostErrorCode = HostErrorCode.Unknown, HostErrorMessage = "NULL UNKNOWN" });
            }
            else
            {
                // Non-approved results carry no approval number and an approved amount of zero;
                // the partial branch restores both.
                approved.ApprovalNumber = null;
                approved.HostApprovedAmount = 0m;
                if (hostData.TotalAmount < 20.00m)
                {
                    // 10.00 to 19.99, e.g. 15.00, is declined with host code 05.
                    SetResult(approved, TriPosHostResponseCode.Decline, ResponseCode.Decline, "05", "DECLINED");
                }
                else if (hostData.TotalAmount < 30.00m)
                {
                    // 20.00 to 29.99, e.g. 25.00, is a duplicate with host code 98.
                    SetResult(approved, TriPosHostResponseCode.Duplicate, ResponseCode.Duplicate, "98", "DUPLICATE");
                }
                else if (hostData.TotalAmount < 40.00m)
                {
                    SetResult(approved, TriPosHostResponseCode.PartialApproval, ResponseCode.PartialApproval, "10", "PARTIAL AP");
                    approved.ApprovalNumber = "0NULL0";
                    // Half the requested amount is approved, e.g. 35.00 gives 17.50.
                    approved.HostApprovedAmount = hostData.TotalAmount / 2;
                }
                else
                {
                    // 40.00 to 999.99, e.g. 500.00, gets an undefined result with no host response
                    // code.
                    SetResult(approved, TriPosHostResponseCode.Unknown, ResponseCode.NotDefined, null, "UNKNOWN");
                }

                // Every branch inside this else ends in exactly one completion event.
                OnHostCompleted(approved);
            }

            // All work is synchronous; the outcome travels only through the events, and the
            // returned task is already complete.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets all five result fields together. The Express code is the enum's integer as text,
        /// and both messages get their prefixes, e.g. NULL EXPRESS DECLINED and NULL HOST DECLINED.
        /// </summary>
        private static void SetResult(HostCompletedEventArgs args, TriPosHostResponseCode code, ResponseCode expressCode, string hostCode, string text)
        {
            args.TriPosHostResponseCode = code;
            args.ExpressResponseCode = ((int)expressCode).ToString();
            args.ExpressResponseMessage = "NULL EXPRESS " + text;
            args.HostResponseCode = hostCode;
            args.HostResponseMessage = "NULL HOST " + text;
        }

        /// <summary>
        /// Only a HealthCheck passthrough gets a real reply; every other root element is answered
        /// with code 103, Invalid Request.
        /// </summary>
        public override Task ProcessPassthroughAsync(string passthroughMessage, TestModeDto testCertification)
        {
            // One captured time feeds both the date and the time fields, so they describe the same
            // moment.
            var now = DateTime.Now;
            // The check is a text prefix after leading whitespace, so a passthrough that begins
            // with an XML declaration or any other element gets the Invalid Request reply.
            OnHostCompleted(new HostCompletedEventArgs
            {
                HostResponseMessage = passthroughMessage.TrimStart().StartsWith("<HealthCheck")
                    ? "<HealthCheckResponse xmlns='https://transaction.elementexpress.com'><Response><ExpressResponseCode>0</ExpressResponseCode><ExpressResponseMessage>ONLINE</ExpressResponseMessage><ExpressTransactionDate>" + now.ToString("yyyyMMdd") + "</ExpressTransactionDate><ExpressTransactionTime>" + now.ToString("HHmmss") + "</ExpressTransactionTime><ExpressTransactionTimezone>UTC-05:00:00</ExpressTransactionTimezone><Transaction><ProcessorName>NULL_PROCESSOR_TEST</ProcessorName></Transaction></Response></HealthCheckResponse>"
                    : "<Response><Response><ExpressResponseCode>103</ExpressResponseCode><ExpressResponseMessage>Invalid Request</ExpressResponseMessage></Response></Response>"
            });

            return Task.CompletedTask;
        }

        public override EncryptedCardDataDto TransformCardData(CardData inputCardData)
        {
            // A new ExpressHost built from the same configuration and connection status does the
            // transformation, so this host returns what the Express host would.
            return new ExpressHost(masterConfig, hostConnectionStatus).TransformCardData(inputCardData);
        }

        /// <summary>
        /// Disposes the processor once its task finishes, whether it returns a response or throws.
        /// </summary>
        private static async Task<TResponse> Run<TRequest, TResponse>(HostTransactionProcessorBase<TRequest, TResponse> processor)
            where TRequest : RequestBaseDto
            where TResponse : IHostTransactionProcessorResponse, new()
        {
            using (processor)
            {
                return await processor.ProcessTransactionAsync();
            }
        }

        /// <summary>
        /// The forward sale is built from HostData and the master configuration rather than a
        /// request, and is disposed the same way Run does.
        /// </summary>
        public override async Task<TransactionProcessResponse> ProcessForwardSaleAsync(HostData hostData)
        {
            using (var hostProcessor = new ForwardSaleTransactionProcessor(this, hostData, new TriPOSMapper(), masterConfig))
            {
                return await hostProcessor.ProcessTransactionAsync();
            }
        }

        /// <summary>
        /// Each request entry point below builds a fresh processor with a new TriPOSMapper around
        /// this host and hands it to Run, which awaits and disposes it.
        /// </summary>
        public override Task<HostStatusResponseDto> GetHostStatusAsync(HostStatusRequestDto request) => Run(new HostStatusHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<ReversalResponseDto> ProcessReversalAsync(ReversalRequestDto request) => Run(new ReversalHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<VoidResponseDto> ProcessVoidAsync(VoidRequestDto request) => Run(new VoidHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<ReturnResponseDto> ProcessReturnAsync(ReturnRequestDto request) => Run(new ReturnHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<TransactionQueryResponseDto> ProcessTransactionQueryAsync(TransactionQueryRequestDto request) => Run(new TransactionQueryHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<CardForceOfflineResponseDto> ProcessOfflineApprovalAsForceAsync(CardForceOfflineRequestDto cardForceOfflineRequestDto) => Run(new CardForceOfflineHostProcessor(this, cardForceOfflineRequestDto, new TriPOSMapper()));
        public override Task<PaymentAccountSaleResponseDto> ProcessPaymentAccountSaleAsync(PaymentAccountSaleRequestDto request) => Run(new PaymentAccountSaleHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<PaymentAccountRefundResponseDto> ProcessPaymentAccountRefundAsync(PaymentAccountRefundRequestDto request) => Run(new PaymentAccountRefundHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<PaymentAccountAuthorizationResponseDto> ProcessPaymentAccountAuthorizationAsync(PaymentAccountAuthorizationRequestDto request) => Run(new PaymentAccountAuthorizationHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<DeletePaymentAccountResponseDto> ProcessPaymentAccountDeleteAsync(DeletePaymentAccountRequestDto request) => Run(new DeletePaymentAccountHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessPaymentAccountUpdateAsync(UpdatePaymentAccountNoCardDataRequestDto request) => Run(new UpdatePaymentAccountNoCardDataHostTransactionProcessor(this, request, new TriPOSMapper()));
        /// <summary>
        /// Both token creation forms pass on the request's TokenProvider; the second form also
        /// passes the card data read for it.
        /// </summary>
        public override Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenWithTransIdRequestDto request) => Run(new CreateTokenWithTransIdHostTransactionProcessor(this, request, new TriPOSMapper(), request.TokenProvider));
        public override Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData) => Run(new CreateTokenHostTransactionProcessor(this, request, cardData, new TriPOSMapper(), request.TokenProvider));
        /// <summary>
        /// The BIN query, like the card-data token form, receives the card data alongside the
        /// request.
        /// </summary>
        public override Task<BinQueryResponseDto> ProcessBinQueryAsync(BinQueryRequestDto request, CardData cardData) => Run(new BinQueryHostTransactionProcessor(this, request, cardData, new TriPOSMapper()));
        public override Task<IncrementalAuthorizationResponseDto> ProcessIncrementalAuthorizationAsync(IncrementalAuthorizationRequestDto request) => Run(new IncrementalAuthorizationHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<TransactionUpdateResponseDto> ProcessTransactionUpdateAsync(TransactionUpdateRequestDto request) => Run(new TransactionUpdateHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<TokenSaleResponseDto> ProcessTokenSaleAsync(TokenSaleRequestDto request) => Run(new TokenSaleHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<TokenAuthorizationResponseDto> ProcessTokenAuthorizationAsync(TokenAuthorizationRequestDto request) => Run(new TokenAuthorizationHostTransactionProcessor(this, request, new TriPOSMapper()));
        public override Task<TokenRefundResponseDto> ProcessTokenRefundAsync(TokenRefundRequestDto request) => Run(new TokenRefundHostTransactionProcessor(this, request, new TriPOSMapper()));
    }
}
