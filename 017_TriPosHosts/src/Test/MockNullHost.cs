/*
 * Simulates a payment host for tests. Each override builds a canned result, mostly picked by the
 * transaction amount, and never contacts a real processor. Most overrides also send one GET
 * request to a fixed mock endpoint and log only its status code. The request-style overrides
 * return DTOs directly. ProcessTransactionAsync and ProcessPassthroughAsync instead report through
 * the base class's OnHostCompleted or OnHostError. The helpers GetApprovalNumber, GetIsApproved
 * and GetStatusCode share one amount banding. ProcessTransactionAsync applies its own wider
 * banding, derives a masked card number from the amount's cents, and adds simulated EMV response
 * tags for contact chip sales. The HttpClient and the MasterConfig are set once in the constructor
 * and shared by every call.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Hosts.Express;
using TriPos.Hosts.Express.TransactionProcessors;
using TriPos.Hosts.LegacyHost;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Hosts.Test
{
    /// <summary>
    /// Outcomes depend only on amounts, payment type, transaction type and a few identifiers read
    /// from the request. No account lookup or card validation takes place, so the same input always
    /// lands in the same outcome band.
    /// </summary>
    internal class MockNullHost : LegacyHostBase
    {
        /// <summary>
        /// Cent values that GetCardNumberMasked looks for in the fractional part of a total, and
        /// only on the ProcessTransactionAsync amount path. With totals of 5.99, 5.98, 5.97 and
        /// 5.96 the masked number becomes null, empty, all spaces, or the real last four with its
        /// final digit bumped. Because the amount band is chosen separately, 15.99 gives a decline
        /// with a null masked number.
        /// </summary>
        private const int TotalAmountCentsThatReturnsNullCardNumberMasked = 99;
        private const int TotalAmountCentsThatReturnsEmptyCardNumberMasked = 98;
        private const int TotalAmountCentsThatReturnsWhitespaceCardNumberMasked = 97;
        private const int TotalAmountCentsThatReturnsModifiedCardNumberMasked = 96;

        /// <summary>
        /// Held for two uses: it is handed to ForwardSaleTransactionProcessor, and the gift card
        /// branches read its transaction currency code.
        /// </summary>
        private readonly MasterConfig masterConfig;
        
        /// <summary>
        /// The fixed list of EMV tags and the connection status go to the base class unchanged. The
        /// constructor itself only creates the HTTP client and stores the configuration.
        /// </summary>
        public MockNullHost(MasterConfig masterConfig, HostConnectionStatus hostConnectionStatus)
            : base(new[]
            {
                EmvTag.ApplicationIdentifierCard,
                EmvTag.IssuerCountryCode,
                EmvTag.TransactionCurrencyCode,
                EmvTag.ApplicationPrimaryAccountNumberSequenceNumber,
                EmvTag.ApplicationInterchangeProfile,
                EmvTag.DedicatedFileName,
                EmvTag.ApplicationPriorityIndicator,
                EmvTag.TerminalVerificationResults,
                EmvTag.TransactionDate,
                EmvTag.TransactionStatusInformation,
                EmvTag.TransactionType,
                EmvTag.AmountAuthorisedNumeric,
                EmvTag.AmountOtherNumeric,
                EmvTag.ApplicationIdentifierTerminal,
                EmvTag.ApplicationUsageControl,
                EmvTag.ApplicationVersionNumberCard,
                EmvTag.ApplicationVersionNumberTerminal,
                EmvTag.IssuerActionCodeDefault,
                EmvTag.IssuerActionCodeDenial,
                EmvTag.IssuerActionCodeOnline,
                EmvTag.IssuerApplicationData,
                EmvTag.TerminalCountryCode,
                EmvTag.InterfaceDeviceSerialNumber,
                EmvTag.TransactionTime,
                EmvTag.ApplicationCryptogram,
                EmvTag.CryptogramInformationData,
                EmvTag.TerminalCapabilities,
                EmvTag.CardholderVerificationMethodResults,
                EmvTag.TerminalType,
                EmvTag.ApplicationTransactionCounter,
                EmvTag.UnpredictableNumber,
                EmvTag.PointOfServiceEntryMode,
                EmvTag.AdditionalTerminalCapabilities,
                EmvTag.TransactionSequenceCounter,
                EmvTag.TransactionCategoryCode,
                EmvTag.IssuerScriptResults,
                EmvTag.FormFactorIndicator,
                EmvTag.CustomerExclusiveData
            }, hostConnectionStatus)
        {
            // One client per host instance, reused by every SendExpressMockRequestAsync call
            // rather than created per request.
            _httpClient = new HttpClient();
            this.masterConfig = masterConfig;
        }

        private readonly HttpClient _httpClient;

        /// <summary>
        /// Reports Online without any network call and returns an already completed task, so it
        /// never waits or fails on connectivity.
        /// </summary>
        public override Task<HostStatusResponseDto> GetHostStatusAsync(HostStatusRequestDto request)
        {
            return Task.FromResult(new HostStatusResponseDto()
            {
                HostStatus = HostStatus.Online
            });
        }
        
        /// <summary>
        /// Sends a single GET and awaits the response, but reads neither headers nor body and only
        /// logs the status code. A non-success status such as 500 does not throw, because nothing
        /// checks it. A network failure or timeout from SendAsync does propagate to the caller, so
        /// each override that awaits this call can fail even though its own result needs no
        /// network.
        /// </summary>
        private async Task SendExpressMockRequestAsync()
        {
            // The request has no body and no custom headers; the endpoint and query string are
            // fixed and do not depend on the caller's data.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,
                "https://mock-backend.example/api/MockExpress?code=YOUR_FUNCTION_KEY");
            // ConfigureAwait(false) here and in every caller avoids resuming on a captured
            // synchronization context, so callers that block on these tasks do not deadlock
            // against it.
            var response = await _httpClient.SendAsync(requestMessage).ConfigureAwait(false);
            Log.Info($"Express response: {response.StatusCode}");
        }

        /// <summary>
        /// Ignores the request. It awaits the mock call first and then returns a fixed success
        /// result with a masked account number, card logo, expiry and provider. If the mock call
        /// throws, no token response is produced. TransactionDateTime uses the local clock in the
        /// round-trip "O" format, so the string carries the local offset.
        /// </summary>
        public override async Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(
            CreateTokenWithTransIdRequestDto request)
        {
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);
            
            // Mock response
            var response = new CreateTokenResponseDto
            {
                AccountNumber = "xxxx-xxxx-xxxx-6781",
                CardLogo = "Visa",
                ExpirationMonth = "12",
                ExpirationYear = "19",
                TokenProvider = "Paymetric",
                TransactionDateTime = DateTime.Now.ToString("O"),
                Processor = new ProcessorDto
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage",
                    RawResponse = "NullRawResponse"
                }
            };

            // Every call returns a new DTO, so callers may change it without affecting later
            // calls.
            return response;
        }

        /// <summary>
        /// Same flow and same fixed values as the other token-creation overload. The request and
        /// cardData are both ignored, so card contents never affect the result.
        /// </summary>
        public override async Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData)
        {
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);
            
            // Mock response
            var response = new CreateTokenResponseDto
            {
                AccountNumber = "xxxx-xxxx-xxxx-6781",
                CardLogo = "Visa",
                ExpirationMonth = "12",
                ExpirationYear = "19",
                TokenProvider = "Paymetric",
                TransactionDateTime = DateTime.Now.ToString("O"),
                Processor = new ProcessorDto
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage",
                    RawResponse = "NullRawResponse"
                }
            };

            return response;
        }

        /// <summary>
        /// Always approves. It echoes only request.TransactionId; the other values are constants,
        /// including a fixed total of 5.00 regardless of the amount requested. RequestId is a fresh
        /// GUID on every call. Unlike most timestamps in this class, TransactionDateTime uses
        /// UtcNow. The response code is formatted with the invariant culture.
        /// </summary>
        public override async Task<IncrementalAuthorizationResponseDto> ProcessIncrementalAuthorizationAsync(IncrementalAuthorizationRequestDto request)
        {
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);
            
            // Mock response
            var response = new IncrementalAuthorizationResponseDto
            {
                AccountNumber = "xxxx-xxxx-xxxx-6781",
                TotalAmount = 5.00m,
                CardLogo = "Visa",
                TerminalId = "00000077",
                TransactionDateTime = DateTime.UtcNow.ToString("O"),
                ApprovalNumber = "12345",
                IsApproved = true,
                MerchantId = "1029394",
                Processor = new ProcessorDto
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(CultureInfo.InvariantCulture),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage",
                    RawResponse = "NullRawResponse"
                },
                RequestId = Guid.NewGuid(),
                ReferenceNumber = "ReferenceNumber",
                StatusCode = TransactionFlowStatus.Approved,
                TransactionId = request.TransactionId
            };

            return response;
        }

        /// <summary>
        /// Answers raw XML passthrough messages by the name of their root element. The reply is
        /// raised through OnHostCompleted before the mock call, so subscribers already have it even
        /// if that call later throws.
        /// </summary>
        public override async Task ProcessPassthroughAsync(string passthroughMessage, TestModeDto testCertification)
        {
            Log.Trace("NullHost received a passthrough request");
            // Only a fallback value; both switch arms overwrite it before use.
            var hostResponseMessage = string.Empty;
            var messageRootElement = XmlUtilities.ExtractXmlRootNode(passthroughMessage);
            // The comparison is an exact, case-sensitive string match, so a root named
            // "healthcheck" falls to the invalid-request reply.
            switch (messageRootElement)
            {
                case "HealthCheck":
                    // A complete, fixed response document. Its embedded transaction date and time
                    // are literals and do not follow the clock.
                    hostResponseMessage =
                        "<HealthCheckResponse xmlns='https://transaction.elementexpress.com'><Response><ExpressResponseCode>0</ExpressResponseCode><ExpressResponseMessage>ONLINE</ExpressResponseMessage><ExpressTransactionDate>20140923</ExpressTransactionDate><ExpressTransactionTime>161109</ExpressTransactionTime><ExpressTransactionTimezone>UTC-05:00:00</ExpressTransactionTimezone><Transaction><ProcessorName>NULL_PROCESSOR_TEST</ProcessorName></Transaction></Response></HealthCheckResponse>";
                    break;
                default:
                    // Any other root element, including whatever ExtractXmlRootNode returns for
                    // unparseable input, gets the same generic error document with response code
                    // 103.
                    hostResponseMessage =
                        "<Response><Response><ExpressResponseCode>103</ExpressResponseCode><ExpressResponseMessage>Invalid Request</ExpressResponseMessage></Response></Response>";
                    break;
            }

            // Only HostResponseMessage is set; the caller receives no response codes, approval
            // number or timestamp in the event args.
            var returnEventArgs = new HostCompletedEventArgs
            {
                HostResponseMessage = hostResponseMessage
            };

            OnHostCompleted(returnEventArgs);

            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Uses a two-way split on TransactionAmount, not the four bands of GetStatusCode. Below
        /// 10.00 gives an approval and anything else a host error. For example, 9.99 approves while
        /// 15.00 gives HostError, not Declined.
        /// </summary>
        public override async Task<ReversalResponseDto> ProcessReversalAsync(ReversalRequestDto request)
        {
            // The DTO's own Processor object is filled in place below rather than being replaced,
            // so both branches write to whatever the constructor supplied.
            var response = new ReversalResponseDto();
            // Inside this branch the amount is already below 10.00, so GetApprovalNumber,
            // GetIsApproved and GetStatusCode always return "0NULL0", true and Approved here.
            if (request.TransactionAmount < 10.00m)
            {
                response.CardLogo = "Visa";
                response.PaymentType = request.PaymentType.ToString();
                response.TotalAmount = request.TransactionAmount;
                response.ApprovalNumber = GetApprovalNumber(request.TransactionAmount);
                response.IsApproved = GetIsApproved(request.TransactionAmount);
                response.StatusCode = GetStatusCode(request.TransactionAmount);
                response.TransactionDateTime = DateTime.Now.ToString("O");
                // Seventeen digits from the local clock, year through milliseconds. Two reversals
                // in the same millisecond get equal identifiers.
                response.TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff");

                response.Processor.ExpressResponseCode = ((int)TranResponseCode.Success).ToString();
                response.Processor.ExpressResponseMessage = "NullExpressResponseMessage";
                response.Processor.HostResponseCode = "00";
                response.Processor.HostResponseMessage = "NullHostResponseMessage";
                response.Processor.Logs.Add("NullHost success");
                // The request's reference number is echoed back as the processor reference,
                // letting callers match the reversal to its original.
                response.Processor.ProcessorReferenceNumber = request.ReferenceNumber;
                response.Processor.ProcessorRequestFailed = false;
                response.Processor.ProcessorRequestWasApproved = true;
            }
            else
            {
                // On this path only StatusCode and one log line are set; approval fields, amounts
                // and the card logo keep their defaults.
                Log.Trace("Building host error response", request);

                response.StatusCode = TransactionFlowStatus.HostError;
                response.Processor.Logs.Add("NullHost error");
            }
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Echoes the request's expiry, account identifiers, terminal and acceptor back as an
        /// approved update, after awaiting the mock call.
        /// </summary>
        public override async Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessPaymentAccountUpdateAsync(UpdatePaymentAccountNoCardDataRequestDto request)
        {
            // The request object goes to the logger as context data, not into the message text.
            Log.Trace($"NullHost ProcessPaymentAccountUpdate", request);

            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);
            
            // Mock response
            var response = new UpdatePaymentAccountNoCardDataResponseDto
            {
                BinValue = string.Empty,
                CardLogo = string.Empty,
                ExpirationYear = request.ExpirationYear,
                ExpirationMonth = request.ExpirationMonth,
                PaymentAccountId = request.PaymentAccountId,
                PaymentAccountReferenceNumber = request.PaymentAccountReferenceNumber,
                TerminalId = request.TerminalId,
                AccountNumber = string.Empty,
                ApprovalNumber = "123456",
                IsApproved = true,
                MerchantId = request.AcceptorId,
                RequestId = string.IsNullOrEmpty(request.RequestId)
                     ? Guid.Empty
                     : Guid.Parse(request.RequestId),
                StatusCode = TransactionFlowStatus.Approved,
                TransactionDateTime = DateTime.UtcNow.ToString("O"),
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                Processor = new ProcessorDto
                {
                    ProcessorReferenceNumber = "123456",
                    ProcessorRequestFailed = false,
                    ProcessorRequestWasApproved = true,
                    ProcessorResponseCode = ProcessorResponseCodeDto.True,
                    ExpressResponseCode = "0",
                    ExpressResponseMessage = "TRIPOS NULL Payment Account Updated",
                    HostResponseCode = "00",
                    HostResponseMessage = "TRIPOS NULL Paymented Account Updated",
                    Logs = { "triPOS NULL Host Approval" },
                    RawResponse = "triPOS NullHost PaymentAccount Update"
                }
            };

            return response;
        }

        /// <summary>
        /// The only override that delegates real work, to ForwardSaleTransactionProcessor, passing
        /// this host, the host data, a fresh mapper and the stored configuration. The mock call
        /// follows processing, so a failing mock request hides an already computed result.
        /// </summary>
        public override async Task<TransactionProcessResponse> ProcessForwardSaleAsync(HostData hostData)
        {
            TransactionProcessResponse response;
            // The using block disposes the processor once its task completes and before the mock
            // call, even if ProcessTransactionAsync throws.
            using (var hostProcessor = new ForwardSaleTransactionProcessor(this, hostData, new TriPOSMapper(), this.masterConfig))
            {
                response = await hostProcessor.ProcessTransactionAsync().ConfigureAwait(false);
            }

            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// Outcome fields come from TransactionAmount through the shared helpers: below 10.00
        /// approved, below 20.00 declined, below 30.00 duplicate, otherwise host error.
        /// ApprovedAmount and SubTotalAmount echo TransactionAmount even when declined. TotalAmount
        /// comes from the separate request.TotalAmount. For example, 15.00 yields an empty approval
        /// number, IsApproved false and Declined.
        /// </summary>
        public override async Task<PaymentAccountSaleResponseDto> ProcessPaymentAccountSaleAsync(PaymentAccountSaleRequestDto request)
        {
            // Mock response
            var response = new PaymentAccountSaleResponseDto
            {
                ApprovalNumber = GetApprovalNumber(request.TransactionAmount),
                ApprovedAmount = request.TransactionAmount,
                AvsResponseCode = "N",
                CardLogo = "Visa",
                ConvenienceFeeAmount = 0.00m,
                IsApproved = GetIsApproved(request.TransactionAmount),
                StatusCode = GetStatusCode(request.TransactionAmount),
                PaymentAccountId = request.PaymentAccountId,
                PaymentAccountReferenceNumber = "REF0001",
                ReferenceNumber = "NullHostReferenceNumber",
                SubTotalAmount = request.TransactionAmount,
                TerminalId = "000007",
                TipAmount = 0.00m,
                TotalAmount = request.TotalAmount,
                TransactionDateTime = DateTime.Now.ToString("O"),
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                Processor =
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage"
                }
            };

            // Added after the initializer so it lands in the same Logs collection regardless of
            // outcome. A declined or duplicate result also logs "NullHost success".
            response.Processor.Logs.Add("NullHost success");
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// Same banding and fixed fields as the payment account sale. It has no approved, subtotal,
        /// tip or AVS fields, and TotalAmount again comes from request.TotalAmount rather than the
        /// amount used for banding.
        /// </summary>
        public override async Task<PaymentAccountRefundResponseDto> ProcessPaymentAccountRefundAsync(PaymentAccountRefundRequestDto request)
        {
            // Mock response
            var response = new PaymentAccountRefundResponseDto
            {
                ApprovalNumber = GetApprovalNumber(request.TransactionAmount),
                CardLogo = "Visa",
                ConvenienceFeeAmount = 0.00m,
                IsApproved = GetIsApproved(request.TransactionAmount),
                StatusCode = GetStatusCode(request.TransactionAmount),
                PaymentAccountId = request.PaymentAccountId,
                PaymentAccountReferenceNumber = "REF0001",
                ReferenceNumber = "NullHostReferenceNumber",
                TerminalId = "000007",
                TotalAmount = request.TotalAmount,
                TransactionDateTime = DateTime.Now.ToString("O"),
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                Processor = {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage"
                }
            };

            // Logged for every band, including declines and host errors.
            response.Processor.Logs.Add("NullHost success");
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// Field-for-field the same as the payment account sale, with the same TransactionAmount
        /// banding. For example, 25.00 gives Duplicate and 35.00 gives HostError.
        /// </summary>
        public override async Task<PaymentAccountAuthorizationResponseDto> ProcessPaymentAccountAuthorizationAsync(PaymentAccountAuthorizationRequestDto request)
        {
            // Mock response
            var response = new PaymentAccountAuthorizationResponseDto
            {
                ApprovalNumber = GetApprovalNumber(request.TransactionAmount),
                ApprovedAmount = request.TransactionAmount,
                AvsResponseCode = "N",
                CardLogo = "Visa",
                ConvenienceFeeAmount = 0.00m,
                IsApproved = GetIsApproved(request.TransactionAmount),
                StatusCode = GetStatusCode(request.TransactionAmount),
                PaymentAccountId = request.PaymentAccountId,
                PaymentAccountReferenceNumber = "REF0001",
                ReferenceNumber = "NullHostReferenceNumber",
                SubTotalAmount = request.TransactionAmount,
                TerminalId = "000007",
                TipAmount = 0.00m,
                TotalAmount = request.TotalAmount,
                TransactionDateTime = DateTime.Now.ToString("O"),
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                Processor =
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage"
                }
            };

            // Appended after construction so it joins any entries the processor log already holds.
            response.Processor.Logs.Add("NullHost success");
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// The event-driven path. It awaits the mock call first, so a failure there raises no event
        /// at all. It then builds completion args by transaction type and amount and raises
        /// OnHostCompleted at the end. Two paths raise early and return: the cashback approval and
        /// the host-error band, which uses OnHostError. Unsupported types throw after the mock call
        /// has been sent.
        /// </summary>
        public override async Task ProcessTransactionAsync(HostData hostData)
        {
            // Typed as EventArgs so one variable can hold either HostCompletedEventArgs or
            // HostErrorEventArgs. Each use casts it back to the expected type.
            EventArgs returnEventArgs = null;

            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);
            Log.Trace($"NullHost received a transaction type of [{hostData.TransactionType}]", hostData);

            // Amount-driven types share one block. Token create, token update and the two gift
            // card types each have their own branch, and every other type falls to the exception.
            switch (hostData.TransactionType)
            {
                // These nine types go through the same banding, so refunds and captures approve,
                // decline or partially approve exactly like sales for the same total.
                case TransactionType.Sale:
                case TransactionType.PreAuth:
                case TransactionType.IncrementalAuthorization:
                case TransactionType.PriorAuthSale:
                case TransactionType.Completion:
                case TransactionType.UnmatchedRefund:
                case TransactionType.MatchedRefund:
                case TransactionType.PriorSaleRefund:
                case TransactionType.PreAuthCapture:
                    // Only logs the banding; the thresholds actually applied are the comparisons
                    // below, which also send totals of 1000.00 and more to an error event.
                    Log.Trace("Amount thresholds: Total Amount < 10.00 = Approved, Total Amount < 20.00 = Declined, Total Amount < 30.00 = Duplicate, Total Amount < 40.00 = Partial, Total Amount >= 40.00 = Unknown Error", hostData);
                    Log.Trace($"Null host is received a Total Amount of [{hostData.TotalAmount}]", hostData);

                    // Only Sale and PreAuthCapture are checked for cashback. Other types with
                    // cashback go straight to the amount bands.
                    if (hostData.TransactionType == TransactionType.Sale ||
                        hostData.TransactionType == TransactionType.PreAuthCapture)
                    {
                        // Always return approved for certification cashback tran
                        if (hostData.CashbackAmount == 1000.00m)
                        {
                            // Exact decimal equality, so 1000.00 and 1000 match while 999.99 does
                            // not. HostApprovedAmount is the subtotal, leaving the cashback out of
                            // the approved amount.
                            Log.Trace("NullHost received a Cashback Amount equal to 100.00 - returning an approval, but not cashback.", hostData);

                            returnEventArgs = new HostCompletedEventArgs
                            {
                                TriPosHostResponseCode = TriPosHostResponseCode.ApprovedExceptCashback,
                                ExpressResponseCode = ((int)TranResponseCode.ApprovedExceptCashback).ToString(),
                                ExpressResponseMessage = "NULL EXPRESS APPROVED BUT NOT CASHBACK",
                                ApprovalNumber = "0NULL0",
                                HostApprovedAmount = hostData.SubtotalAmount,
                                HostResponseCode = "87",
                                HostResponseMessage = "NULL HOST APPROVED BUT NOT CASHBACK",
                                HostTransactionDateTime = DateTime.Now,
                                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                                HostRawResponse = "APPROVED BUT NOT CASHBACK RAW RESPONSE"
                            };

                            // return now w/o validating against transaction amounts
                            OnHostCompleted((HostCompletedEventArgs)returnEventArgs);
                            // The early return skips the masked card number and the EMV tags that
                            // the normal path adds afterwards.
                            return;
                        }
                    }

                    // TotalAmount bands: below 10.00 approved, below 20.00 declined, below 30.00
                    // duplicate, below 40.00 partial, below 1000.00 unknown completion, and
                    // anything higher raises an error event. After the chain, each completion also
                    // gets HostCardNumberMasked from the account number and total. For example,
                    // 12.97 is declined and carries an all-space masked number.
                    if (hostData.TotalAmount < 10.00m)
                    {
                        Log.Trace("NullHost received a Total Amount  less than 10.00 - returning an approval.", hostData);

                        // The full total is reported as approved, along with a fixed approval
                        // number and host code "00".
                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.Approved,
                            ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS APPROVED",
                            ApprovalNumber = "0NULL0",
                            HostApprovedAmount = hostData.TotalAmount,
                            HostResponseCode = "00",
                            HostResponseMessage = "NULL HOST AP",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            HostRawResponse = "APPROVED RAW RESPONSE"
                        };
                    }
                    else if (hostData.TotalAmount < 20.00m)
                    {
                        Log.Trace("NullHost received a Total Amount  less than 20.00 - returning a decline.", hostData);

                        // No approval number or approved amount is set, so these stay at their
                        // defaults on a decline.
                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.Decline,
                            ExpressResponseCode = ((int)TranResponseCode.HostDecline).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS DECLINED",
                            HostResponseCode = "05",
                            HostResponseMessage = "NULL HOST DECLINED",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            HostRawResponse = "DECLINED RAW RESPONSE"
                        };
                    }
                    else if (hostData.TotalAmount < 30.00m)
                    {
                        Log.Trace("NullHost received a Total Amount  less than 30.00 - returning a duplicate.", hostData);

                        // Shaped like the decline, but with host code "98" and the duplicate
                        // response codes.
                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.Duplicate,
                            ExpressResponseCode = ((int)TranResponseCode.HostDuplicate).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS DUPLICATE",
                            HostResponseCode = "98",
                            HostResponseMessage = "NULL HOST DUPLICATE",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            HostRawResponse = "DUPLICATE RAW RESPONSE"
                        };
                    }
                    else if (hostData.TotalAmount < 40.00m)
                    {
                        Log.Trace("NullHost received a Total Amount  less than 40.00 - returning a partial approval.", hostData);

                        // When Healthcare is null the approved amount is half the total, for
                        // example 35.00 gives 17.50. When a healthcare block exists, its Total is
                        // used instead.
                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.PartialApproval,
                            ExpressResponseCode = ((int)TranResponseCode.TransactionApprovedButPartialAmountApproved).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS PARTIAL APPROVED",
                            HostApprovedAmount = hostData.Healthcare?.Total ?? hostData.TotalAmount / 2,
                            HostResponseCode = "10",
                            HostResponseMessage = "NULL HOST PARTIAL AP",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            HostRawResponse = "PARTIAL APPROVED RAW RESPONSE"
                        };
                    }
                    else if (hostData.TotalAmount >= 1000.00m)
                    {
                        // Totals of 1000.00 or more skip the completion path entirely. They raise
                        // OnHostError with an unknown error code and return, so no masked number
                        // or EMV tags are produced.
                        returnEventArgs = new HostErrorEventArgs
                        {
                            HostErrorCode = HostErrorCode.Unknown,
                            HostErrorMessage = "NULL UNKNOWN"
                        };

                        OnHostError((HostErrorEventArgs)returnEventArgs);
                        return;
                    }
                    else
                    {
                        // Covers 40.00 through 999.99. Only the response code, timestamp and
                        // transaction id are set; response codes, messages and amounts stay unset.
                        Log.Trace("NullHost received a Total Amount  greater than or equal to 40.00 - returning an unknown response.", hostData);

                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.Unknown,
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff")
                        };
                    }

                    ((HostCompletedEventArgs)returnEventArgs).HostCardNumberMasked =
                        GetCardNumberMasked(hostData.AccountNumber, hostData.TotalAmount);
                    break;
                // Token creation needs a non-empty PaymentAccountReferenceNumber. Missing gives
                // InvalidData; present gives an approval with a brand-new random PaymentAccountId.
                // PaymentAccount itself is dereferenced without a null check.
                case TransactionType.CreateToken:
                    Log.Trace("NullHost Processing CreateToken transaction", hostData);

                    if (string.IsNullOrEmpty(hostData.PaymentAccount.PaymentAccountReferenceNumber))
                    {
                        Log.Trace("NullHost received a request that does not contain required field PaymentAccountReferenceNumber.", hostData);

                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.InvalidData,
                            ExpressResponseCode = ((int)TranResponseCode.MissingPaymentAccountRefNumber).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS PAYMENT ACCOUNT REFERENCE NUMBER REQUIRED",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            HostRawResponse = "PAYMENT ACCOUNT CREATE PAYMENT ACCOUNT REFERENCE NUMBER REQUIRED RESPONSE"
                        };
                    }
                    else
                    {
                        Log.Trace($"NullHost returning new PaymentAccountId", hostData);

                        // The reference number is echoed back unchanged, so callers can pair the
                        // new identifier with their own reference.
                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.Approved,
                            ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS PAYMENT ACCOUNT CREATED",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            PaymentAccountId = Guid.NewGuid().ToString(),
                            PaymentAccountReferenceNumber = hostData.PaymentAccount.PaymentAccountReferenceNumber,
                            HostRawResponse = "PAYMENT ACCOUNT CREATE RESPONSE"
                        };
                    }
                    break;
                // Token update checks PaymentAccountId rather than the reference number. An empty
                // id gives InvalidData; otherwise both stored identifiers are echoed back as
                // approved.
                case TransactionType.TokenUpdate:
                    Log.Trace("NullHost Processing UpdateToken transaction", hostData);

                    if (string.IsNullOrEmpty(hostData.PaymentAccount.PaymentAccountId))
                    {
                        Log.Trace("NullHost received a request that does not contain required field PaymentAccountId.", hostData);

                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.InvalidData,
                            ExpressResponseCode = ((int)TranResponseCode.MissingPaymentAccountRefNumber).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS PAYMENT ACCOUNT REFERENCE NUMBER REQUIRED",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            HostRawResponse = "PAYMENT ACCOUNT UPDATE PAYMENT ACCOUNT REFERENCE NUMBER REQUIRED RESPONSE"
                        };
                    }
                    else
                    {
                        Log.Trace($"NullHost returning successful update response", hostData);

                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.Approved,
                            ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS PAYMENT ACCOUNT UPDATED",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            PaymentAccountId = hostData.PaymentAccount.PaymentAccountId,
                            PaymentAccountReferenceNumber = hostData.PaymentAccount.PaymentAccountReferenceNumber,
                            HostRawResponse = "PAYMENT ACCOUNT UPDATE RESPONSE"
                        };
                    }
                    break;
                // Handled only when the payment type is StoredValueCard. A zero total declines
                // activation; any other amount, negative included, approves with a fixed balance
                // of 1 in the configured currency.
                case TransactionType.GiftCardActivate:
                    if (hostData.PaymentType == PaymentType.StoredValueCard)
                    {
                        Log.Trace("NullHost Processing GiftCardActivate transaction", hostData);

                        // Exact decimal comparison, so 0.00 and 0 both decline while 0.01
                        // approves.
                        if (hostData.TotalAmount == 0M)
                        {
                            Log.Trace("NullHost received a GiftCardActivate request that has a transaction amount of 0.");

                            returnEventArgs = new HostCompletedEventArgs
                            {
                                TriPosHostResponseCode = TriPosHostResponseCode.Decline,
                                ExpressResponseCode = ((int)TranResponseCode.HostDecline).ToString(),
                                ExpressResponseMessage = "NULL EXPRESS DECLINED",
                                HostResponseCode = "05",
                                HostResponseMessage = "NULL HOST DECLINED",
                                HostTransactionDateTime = DateTime.Now,
                                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                                HostRawResponse = "GIFT CARD ACTIVATE DECLINED RESPONSE"
                            };
                        }
                        else
                        {
                            Log.Trace("NullHost returning successful GiftCardActivate response", hostData);

                            returnEventArgs = new HostCompletedEventArgs
                            {
                                TriPosHostResponseCode = TriPosHostResponseCode.Approved,
                                ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                                ExpressResponseMessage = "NULL EXPRESS SUCCESS",
                                HostResponseCode = "00",
                                HostResponseMessage = "NULL HOST SUCCESS",
                                HostTransactionDateTime = DateTime.Now,
                                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                                HostBalanceAmount = 1,
                                HostBalanceCurrencyCode = masterConfig.Transaction.CurrencyCode.ToString(),
                                HostRawResponse = "GIFT CARD ACTIVATE RESPONSE"
                            };
                        }
                    }
                    break;
                // Balance queries for stored value cards always succeed with the same fixed
                // balance and the configured currency code, whatever the card or amount.
                case TransactionType.GiftCardQueryBalance:
                    if (hostData.PaymentType == PaymentType.StoredValueCard)
                    {
                        Log.Trace("NullHost Processing GiftCardBalanceInquiry transaction", hostData);
                        
                        Log.Trace("NullHost returning successful GiftCardActivate response", hostData);

                        returnEventArgs = new HostCompletedEventArgs
                        {
                            TriPosHostResponseCode = TriPosHostResponseCode.Approved,
                            ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                            ExpressResponseMessage = "NULL EXPRESS SUCCESS",
                            HostResponseCode = "00",
                            HostResponseMessage = "NULL HOST SUCCESS",
                            HostTransactionDateTime = DateTime.Now,
                            TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            HostBalanceAmount = 1,
                            HostBalanceCurrencyCode = masterConfig.Transaction.CurrencyCode.ToString(),
                            HostRawResponse = "GIFT CARD BALANCE INQUIRY RESPONSE"
                        };
                    }
                    break;
                // Any transaction type not listed, such as a void arriving here, throws
                // NotImplementedException with the type name in the message, after the mock
                // request was already sent.
                default:
                    throw new NotImplementedException(hostData.TransactionType +
                                                      " not implemented in NullHost");
            }

            // EMV response tags are added only for Sale, PreAuthCapture and PriorAuthSale, and
            // only once the switch has fully built the args. The early returns above never reach
            // this point.
            if (hostData.TransactionType == TransactionType.Sale || hostData.TransactionType == TransactionType.PreAuthCapture || hostData.TransactionType == TransactionType.PriorAuthSale)
            {
                GenerateEmvResponse(hostData, (HostCompletedEventArgs)returnEventArgs);
            }

            // Raised once for every path that reaches the end of the switch.
            OnHostCompleted((HostCompletedEventArgs)returnEventArgs);
        }

        /// <summary>
        /// Always approves, whatever the request. Note that HostResponseCode here is the
        /// three-character "000", not "00".
        /// </summary>
        public override async Task<VoidResponseDto> ProcessVoidAsync(VoidRequestDto request)
        {
            // Mock response
            var response = new VoidResponseDto
            {
                CardLogo = "Visa",
                ApprovalNumber = "0NULL0",
                IsApproved = true,
                StatusCode = TransactionFlowStatus.Approved,
                TransactionDateTime = DateTime.Now.ToString("O"),
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                Processor =
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "000",
                    HostResponseMessage = "NullHostResponseMessage"
                }
            };

            response.Processor.Logs.Add("NullHost success");
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// Echoes the account id and terminal id back with success codes; no account store is
        /// consulted, so any id appears deleted.
        /// </summary>
        public override async Task<DeletePaymentAccountResponseDto> ProcessPaymentAccountDeleteAsync(DeletePaymentAccountRequestDto request)
        {
            // Mock response
            var response = new DeletePaymentAccountResponseDto
            {
                PaymentAccountId = request.PaymentAccountId,
                TerminalId = request.TerminalId,
                TransactionDateTime = DateTime.Now.ToString("O"),
                Processor =
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "000",
                    HostResponseMessage = "NullHostResponseMessage"
                }
            };

            response.Processor.Logs.Add("NullHost success");
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// The input card data is ignored. The result is populated from a freshly constructed Card,
        /// so every call gives the same content regardless of the card presented.
        /// </summary>
        public override EncryptedCardDataDto TransformCardData(CardData inputCardData)
        {
            var returnValue = new EncryptedCardDataDto();
            var card = new Card();
            returnValue.PopulateUsing(card);
            return returnValue;
        }

        /// <summary>
        /// Returns "0NULL0" below 10.00 and an empty string otherwise. Negative and zero amounts
        /// also count as below the threshold and get the approval number.
        /// </summary>
        private string GetApprovalNumber(decimal tranAmt)
        {
            var returnValue = string.Empty;
            if (tranAmt < 10.00m)
            {
                returnValue = "0NULL0";
            }

            return returnValue;
        }

        /// <summary>
        /// Uses the same 10.00 threshold as GetApprovalNumber, so the two always agree for one
        /// amount.
        /// </summary>
        private bool GetIsApproved(decimal tranAmt)
        {
            var returnValue = false;
            if (tranAmt < 10.00m)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Below 10.00 Approved, below 20.00 Declined, below 30.00 Duplicate, otherwise HostError.
        /// The initial Unknown is always overwritten. There is no partial band here, so 35.00 gives
        /// HostError, while ProcessTransactionAsync gives a partial approval for the same total.
        /// </summary>
        private TransactionFlowStatus GetStatusCode(decimal tranAmt)
        {
            var returnValue = TransactionFlowStatus.Unknown;
            if (tranAmt < 10.00m)
            {
                returnValue = TransactionFlowStatus.Approved;
            }
            else if (tranAmt < 20.00m)
            {
                returnValue = TransactionFlowStatus.Declined;
            }
            else if (tranAmt < 30.00m)
            {
                returnValue = TransactionFlowStatus.Duplicate;
            }
            else
            {
                returnValue = TransactionFlowStatus.HostError;
            }

            return returnValue;
        }

        /// <summary>
        /// Cents come from the fractional part of the total times 100, converted with
        /// Convert.ToInt32, which rounds half to even. For example, 12.97 gives 0.97 and then 97. A
        /// negative total such as -5.99 gives -99 and falls to the default case. A sub-cent total
        /// like 5.995 rounds to 100 and also takes the default.
        /// </summary>
        private string  GetCardNumberMasked(string accountNumber, decimal totalAmount)
        {
            // This method is to assist in testing CardNumberMasked values for certification

            var totalAmountCents = Convert.ToInt32((totalAmount - Math.Truncate(totalAmount)) * 100);

            // Each switch arm assigns its own value, so this starting value is never the one
            // returned.
            var cardNumberMasked = string.Empty;
            switch (totalAmountCents)
            {
                // Null, empty and all-space results ignore the account number entirely. This lets
                // tests check how callers handle each kind of blank masked number.
                case TotalAmountCentsThatReturnsNullCardNumberMasked:
                    cardNumberMasked = null;
                    break;
                case TotalAmountCentsThatReturnsEmptyCardNumberMasked:
                    cardNumberMasked = string.Empty;
                    break;
                case TotalAmountCentsThatReturnsWhitespaceCardNumberMasked:
                    cardNumberMasked = "                ";
                    break;
                default:
                    // All other cents values, including 96, build the mask from the real account
                    // number.
                    cardNumberMasked = ConvertTriPosAccountNumberToHostCardNumberMasked(accountNumber, totalAmountCents);
                    break;
            }

            return cardNumberMasked;
        }

        /// <summary>
        /// Returns null for account numbers shorter than four characters. A null account number
        /// throws on the Length check.
        /// </summary>
        private string ConvertTriPosAccountNumberToHostCardNumberMasked(string accountNumber, int totalAmountCents)
        {
            if (accountNumber.Length < 4)
            {
                return null;
            }

            // For example, "4111111111116789" gives "6789".
            var last4 = accountNumber.Substring(accountNumber.Length - 4);

            if (totalAmountCents == TotalAmountCentsThatReturnsModifiedCardNumberMasked)
            {
                // Character arithmetic turns the last character into its digit value; a non-digit
                // such as 'X' gives a value outside 0 to 9.
                var digit = last4[3] - '0';
                digit++;
                // Wraps out-of-range values to zero, so a final 9 becomes 0, "6789" becomes
                // "6780", and a non-digit last character also becomes 0.
                if (digit < 0 || digit > 9)
                {
                    digit = 0;
                }
                last4 = string.Format("{0}{1}", last4.Substring(0, 3), digit);
            }

            // Always twelve asterisks plus four characters, sixteen in total, whatever the
            // original account number length.
            return "************" + last4;
        }

        /// <summary>
        /// Does nothing unless CardData is ContactIccCardData or a type derived from it. Otherwise
        /// it replaces HostEmvTags with exactly two tags: the authorisation response code,
        /// converted from HostResponseCode by HexToByteArray, and a fixed eight-byte issuer
        /// authentication value that is identical on every call.
        /// </summary>
        private void GenerateEmvResponse(HostData hostData, HostCompletedEventArgs hostCompletedEventArgs)
        {
            if (!(hostData.CardData is ContactIccCardData))
            {
                return;
            }

            var simulatedHostResponseCode = hostCompletedEventArgs.HostResponseCode.HexToByteArray();
            var simulatedIssuerAuthenticationData = new byte[] {
                0xfe, 0xdc, 0xba, 0x98, 0x76, 0x54, 0x32, 0x10
            };

            // Assigning a new collection discards any tags already present on the args.
            hostCompletedEventArgs.HostEmvTags = new TlvCollection
            {
                { EmvTag.AuthorisationResponseCode, simulatedHostResponseCode },
                { EmvTag.IssuerAuthenticationData, simulatedIssuerAuthenticationData }
            };
        }

        /// <summary>
        /// Uses the payment account sale banding on TransactionAmount, with no payment account
        /// fields. For example, 5.00 approves with "0NULL0", while 20.00 returns Duplicate with an
        /// empty approval number.
        /// </summary>
        public override async Task<TokenSaleResponseDto> ProcessTokenSaleAsync(TokenSaleRequestDto request)
        {
            // Mock response
            var response = new TokenSaleResponseDto
            {
                ApprovalNumber = GetApprovalNumber(request.TransactionAmount),
                ApprovedAmount = request.TransactionAmount,
                AvsResponseCode = "N",
                CardLogo = "Visa",
                ConvenienceFeeAmount = 0.00m,
                IsApproved = GetIsApproved(request.TransactionAmount),
                StatusCode = GetStatusCode(request.TransactionAmount),
                ReferenceNumber = "NullHostReferenceNumber",
                SubTotalAmount = request.TransactionAmount,
                TerminalId = "000007",
                TipAmount = 0.00m,
                TotalAmount = request.TotalAmount,
                TransactionDateTime = DateTime.Now.ToString("O"),
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                Processor =
                {
                    ExpressResponseCode = ((int) TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage"
                }
            };

            // Appended for every band, so the log reads success even on declines.
            response.Processor.Logs.Add("NullHost success");
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// Identical to the token sale in fields and banding; only the DTO type differs, so both
        /// paths give the same outcome for one amount.
        /// </summary>
        public override async Task<TokenAuthorizationResponseDto> ProcessTokenAuthorizationAsync(TokenAuthorizationRequestDto request)
        {
            // Mock response
            var response = new TokenAuthorizationResponseDto
            {
                ApprovalNumber = GetApprovalNumber(request.TransactionAmount),
                ApprovedAmount = request.TransactionAmount,
                AvsResponseCode = "N",
                CardLogo = "Visa",
                ConvenienceFeeAmount = 0.00m,
                IsApproved = GetIsApproved(request.TransactionAmount),
                StatusCode = GetStatusCode(request.TransactionAmount),
                ReferenceNumber = "NullHostReferenceNumber",
                SubTotalAmount = request.TransactionAmount,
                TerminalId = "000007",
                TipAmount = 0.00m,
                TotalAmount = request.TotalAmount,
                TransactionDateTime = DateTime.Now.ToString("O"),
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                Processor =
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage"
                }
            };

            // Added after the initializer, into the Logs collection of the DTO's existing
            // Processor.
            response.Processor.Logs.Add("NullHost success");
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);

            return response;
        }

        /// <summary>
        /// Refund form of the token flow. It reports TotalAmount from request.TotalAmount but bands
        /// on TransactionAmount, so the two can disagree when the request amounts differ.
        /// </summary>
        public override async Task<TokenRefundResponseDto> ProcessTokenRefundAsync(TokenRefundRequestDto request)
        {
            // Mock response
            var response = new TokenRefundResponseDto
            {
                ApprovalNumber = GetApprovalNumber(request.TransactionAmount),
                CardLogo = "Visa",
                ConvenienceFeeAmount = 0.00m,
                IsApproved = GetIsApproved(request.TransactionAmount),
                StatusCode = GetStatusCode(request.TransactionAmount),
                ReferenceNumber = "NullHostReferenceNumber",
                TerminalId = "000007",
                TotalAmount = request.TotalAmount,
                TransactionDateTime = DateTime.Now.ToString("O"),
                TransactionId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                Processor =
                {
                    ExpressResponseCode = ((int)TranResponseCode.Success).ToString(),
                    ExpressResponseMessage = "NullExpressResponseMessage",
                    HostResponseCode = "00",
                    HostResponseMessage = "NullHostResponseMessage"
                }
            };

            // Appended after construction; the mock request follows, and if it fails no refund
            // response is returned.
            response.Processor.Logs.Add("NullHost success");
            // Make a request to Express load test so we can get an idea of whether Express will be able
            // to handle our projected load.
            await SendExpressMockRequestAsync().ConfigureAwait(false);

            return response;
        }
    }
}
