/*
 * Builds, sends and reads XML messages for a payment host over HTTP, and reverses a transaction
 * automatically when the outcome of a send is unclear. An Express instance holds one request
 * message and one response message. The public SendRequestAsync overloads wrap a timeout and a
 * retry limit in a SendStateObject and pass it to the private SendRequestAsync, which posts the
 * request through a shared HttpClient. HandleResponse turns the HTTP reply into a response message
 * and a SendState, and HandleEndOfSend uses that state to decide whether to schedule a system
 * reversal and which EventArgs to return. A reversal replaces RequestMessage with the message's
 * reversal, and a Timer later calls SystemReversalTimerCallbackAsync, which re-enters the private
 * send with the same state object, so the instance and that object are shared across passes.
 */
namespace TriPos.Hosts.Express
{
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Serialization;

    using TriPos.Hosts.Express;
    using TriPos.Hosts.Express.Messages;
    using TriPos.Shared.Host;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;

    /// <summary>
    /// Root XML element of every exchange. RequestMessage and ResponseMessage each list one
    /// XmlElement per concrete message type, so XmlSerializer writes the element name that matches
    /// the runtime type and, when reading, picks the type from the element name. A new message
    /// class needs its own attribute on the right property, or serializing it throws
    /// InvalidOperationException. The namespaces split the messages into transaction, reporting and
    /// services groups, and HostedPaymentsResponse is the only element given no explicit namespace.
    /// </summary>
    [XmlType(AnonymousType = true)]
    [XmlRoot(IsNullable = false)]
    public class Express
    {
        /// <summary>
        /// Parameterless constructor, which XmlSerializer needs. RequestGuid stays Guid.Empty here,
        /// so log lines from such an instance carry an empty id.
        /// </summary>
        public Express()
        {
        }

        public Express(Guid requestGuid)
        {
            this.RequestGuid = requestGuid;
        }

        /// <summary>
        /// The return URL is parsed with new Uri before the Uri constructor runs, and that throws
        /// UriFormatException for a relative or malformed string. RequestGuid is assigned only
        /// afterwards.
        /// </summary>
        public Express(string hostedPaymentsReturnUrl, Guid requestGuid)
            : this(new Uri(hostedPaymentsReturnUrl))
        {
            this.RequestGuid = requestGuid;
        }

        public Express(Uri hostedPaymentsReturnUrl)
        {
            // TestMode has not been assigned at this point, so the response message is built with
            // the property's default value.
            this.ResponseMessage = new HostedPaymentsResponseMessage(hostedPaymentsReturnUrl, this.TestMode);
        }

        [XmlIgnore]
        public static string Version => "0.0.1";

        /// <summary>
        /// Selects the host URL through HostUrlFactory and is stamped onto each parsed response as
        /// TestCertification. XmlIgnore keeps it out of the message XML.
        /// </summary>
        [XmlIgnore]
        public TestModeDto TestMode { get; set; }

        // This is done to perform negotiation during serialization.
        [XmlElement("BatchClose", typeof(BatchCloseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("BatchItemQuery", typeof(BatchItemQueryMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("BatchTotalsQuery", typeof(BatchTotalsQueryMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardAVSOnly", typeof(CreditCardAvsOnlyMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardAdjustment", typeof(CreditCardAdjustmentMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardAuthorization", typeof(CreditCardAuthorizationMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardIncrementalAuthorization", typeof(CreditCardIncrementalAuthorizationMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardAuthorizationCompletion", typeof(CreditCardAuthorizationCompletionMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardCredit", typeof(CreditCardCreditMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardForce", typeof(CreditCardForceMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardReturn", typeof(CreditCardReturnMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardReversal", typeof(CreditCardReversalMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardSale", typeof(CreditCardSaleMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardVoid", typeof(CreditCardVoidMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("DebitCardReturn", typeof(DebitCardReturnMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("DebitCardReversal", typeof(DebitCardReversalMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("DebitCardSale", typeof(DebitCardSaleMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("EBTVoucher", typeof(EbtVoucherMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckSale", typeof(CheckSaleMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckCredit", typeof(CheckCreditMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckVerification", typeof(CheckVerificationMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckReturn", typeof(CheckReturnMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckVoid", typeof(CheckVoidMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckReversal", typeof(CheckReversalMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardActivate", typeof(GiftCardActivateMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardAuthorization", typeof(GiftCardAuthorizationMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardAuthorizationCompletion", typeof(GiftCardAuthorizationCompletionMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardBalanceInquiry", typeof(GiftCardBalanceInquiryMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardBalanceTransfer", typeof(GiftCardBalanceTransferMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardClose", typeof(GiftCardCloseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardCredit", typeof(GiftCardCreditMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardReload", typeof(GiftCardReloadMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardReport", typeof(GiftCardReportMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardReturn", typeof(GiftCardReturnMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardReversal", typeof(GiftCardReversalMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardSale", typeof(GiftCardSaleMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardUnload", typeof(GiftCardUnloadMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("HealthCheck", typeof(HealthCheckMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("TimeCheck", typeof(TimeCheckMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("TransactionSetup", typeof(TransactionSetupMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("BINQuery", typeof(BinQueryMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("EnhancedBINQuery", typeof(EnhancedBinQueryMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardBalanceInquiry", typeof(CreditCardBalanceInquiryMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("TransactionSetupExpire", typeof(TransactionSetupExpireMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("TransactionQuery", typeof(TransactionQueryMessage), Namespace = "https://reporting.elementexpress.com")]
        [XmlElement("PaymentAccountCreate", typeof(PaymentAccountCreateMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountUpdate", typeof(PaymentAccountUpdateMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountDelete", typeof(PaymentAccountDeleteMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountQuery", typeof(PaymentAccountQueryMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountAutoUpdate", typeof(PaymentAccountAutoUpdateMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountCreateWithTransID", typeof(PaymentAccountCreateWithTransIdMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountQueryRecordCount", typeof(PaymentAccountQueryRecordCountMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountQueryTokenReport", typeof(PaymentAccountQueryTokenReportMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("TokenCreateWithTransID", typeof(TokenCreateWithTransIdMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("TokenCreate", typeof(TokenCreateMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("TransactionUpdate", typeof(TransactionUpdateMessage), Namespace = "https://transaction.elementexpress.com")]
        public Message RequestMessage { get; set; }

        // This is done to perform negotiation during serialization.
        [XmlElement("Response", typeof(ResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("BatchCloseResponse", typeof(BatchCloseResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("BatchItemQueryResponse", typeof(BatchItemQueryResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("BatchTotalsQueryResponse", typeof(BatchTotalsQueryResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardAVSOnlyResponse", typeof(CreditCardAvsOnlyResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardAdjustmentResponse", typeof(CreditCardAdjustmentResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardAuthorizationResponse", typeof(CreditCardAuthorizationResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardIncrementalAuthorizationResponse", typeof(CreditCardIncrementalAuthorizationResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardAuthorizationCompletionResponse", typeof(CreditCardAuthorizationCompletionResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardCreditResponse", typeof(CreditCardCreditResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardForceResponse", typeof(CreditCardForceResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardReturnResponse", typeof(CreditCardReturnResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardReversalResponse", typeof(CreditCardReversalResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardSaleResponse", typeof(CreditCardSaleResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardVoidResponse", typeof(CreditCardVoidResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardActivateResponse", typeof(GiftCardActivateResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardAuthorizationResponse", typeof(GiftCardAuthorizationResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardAuthorizationCompletionResponse", typeof(GiftCardAuthorizationCompletionResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardBalanceInquiryResponse", typeof(GiftCardBalanceInquiryResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardBalanceTransferResponse", typeof(GiftCardBalanceTransferResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardCloseResponse", typeof(GiftCardCloseResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardCreditResponse", typeof(GiftCardCreditResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardReloadResponse", typeof(GiftCardReloadResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardReportResponse", typeof(GiftCardReportResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardReturnResponse", typeof(GiftCardReturnResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardReversalResponse", typeof(GiftCardReversalResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardSaleResponse", typeof(GiftCardSaleResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("GiftCardUnloadResponse", typeof(GiftCardUnloadResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("DebitCardReturnResponse", typeof(DebitCardReturnResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("DebitCardReversalResponse", typeof(DebitCardReversalResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("DebitCardSaleResponse", typeof(DebitCardSaleResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("EBTVoucherResponse", typeof(EbtVoucherResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckSaleResponse", typeof(CheckSaleResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckCreditResponse", typeof(CheckCreditResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckVerificationResponse", typeof(CheckVerificationResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckReturnResponse", typeof(CheckReturnResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckVoidResponse", typeof(CheckVoidResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CheckReversalResponse", typeof(CheckReversalResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("HealthCheckResponse", typeof(HealthCheckResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("TimeCheckResponse", typeof(TimeCheckResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("TransactionSetupResponse", typeof(TransactionSetupResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("BINQueryResponse", typeof(BinQueryResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("EnhancedBINQueryResponse", typeof(EnhancedBinQueryResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("CreditCardBalanceInquiryResponse", typeof(CreditCardBalanceInquiryResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("TransactionSetupExpireResponse", typeof(TransactionSetupExpireResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        [XmlElement("TransactionQueryResponse", typeof(TransactionQueryResponseMessage), Namespace = "https://reporting.elementexpress.com")]
        [XmlElement("PaymentAccountCreateResponse", typeof(PaymentAccountCreateResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountUpdateResponse", typeof(PaymentAccountUpdateResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountDeleteResponse", typeof(PaymentAccountDeleteResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountQueryResponse", typeof(PaymentAccountQueryResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountAutoUpdateResponse", typeof(PaymentAccountAutoUpdateResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountCreateWithTransIDResponse", typeof(PaymentAccountCreateWithTransIdResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountQueryRecordCountResponse", typeof(PaymentAccountQueryRecordCountResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("PaymentAccountQueryTokenReportResponse", typeof(PaymentAccountQueryTokenReportResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("HostedPaymentsResponse", typeof(HostedPaymentsResponseMessage))]
        [XmlElement("TokenCreateWithTransIDResponse", typeof(TokenCreateWithTransIdResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("TokenCreateResponse", typeof(TokenCreateResponseMessage), Namespace = "https://services.elementexpress.com")]
        [XmlElement("TransactionUpdateResponse", typeof(TransactionUpdateResponseMessage), Namespace = "https://transaction.elementexpress.com")]
        public Message ResponseMessage { get; set; }

        /// <summary>
        /// Determines if the passed in url makes a valid request to the hosted payments
        /// cert or production environment.
        /// </summary>
        /// <param name="url">Url to verify.</param>
        /// <returns>True if the passed url is valid to make a hosted payment request, false otherwise.</returns>
        public static bool IsHostedPaymentsUrl(string url)
        {
            // new Uri throws for a null, relative or malformed string, so this overload throws on
            // bad input instead of returning false.
            return Express.IsHostedPaymentsUrl(new Uri(url));
        }

        /// <summary>
        /// Determines if the passed in url makes a valid request to the hosted payments
        /// cert or production environment.
        /// </summary>
        /// <param name="url">Url to verify.</param>
        /// <returns>True if the passed url is valid to make a hosted payment request, false otherwise.</returns>
        public static bool IsHostedPaymentsUrl(Uri url)
        {
            // Only the host is compared, case-insensitively, against the cert host and the
            // production host. Scheme, port, path and query are ignored, so an http URL to the
            // production host with any port or path still returns true, while any other subdomain
            // returns false.
            return string.Compare(url.Host, new Uri("https://certtransaction.hostedpayments.com").Host, StringComparison.CurrentCultureIgnoreCase) == 0
                   || string.Compare(
                           url.Host,
                           new Uri("https://transaction.hostedpayments.com").Host,
                           StringComparison.CurrentCultureIgnoreCase) == 0;
        }

        public async Task<EventArgs> SendRequestAsync(int timeout)
        {
            // Defaults to one automatic reversal send if the outcome of the request is unclear.
            return await this.SendRequestAsync(timeout, 1);
        }

        /// <summary>
        /// autoReversalRetryLimit is the number of reversal sends allowed. With 3, the first
        /// unclear outcome schedules a reversal, each failed reversal lowers the count to 2 and
        /// then 1 and retries, and the count stops at 0, so three reversal sends are made in all.
        /// Zero or less means no reversal is tried, and an unclear outcome is reported as
        /// NeedsReversal.
        /// </summary>
        public async Task<EventArgs> SendRequestAsync(int timeout, int autoReversalRetryLimit)
        {
            Log.Enter(this.RequestGuid);

            var sendStateObject = new SendStateObject(timeout, autoReversalRetryLimit, this.RequestGuid);

            Log.Exit(this.RequestGuid);

            return await this.SendRequestAsync(sendStateObject);
        }

        /// <summary>
        /// Sends a caller-supplied XML string instead of serializing RequestMessage. The retry
        /// limit is 0, so any unclear outcome comes back as a NeedsReversal error rather than an
        /// automatic reversal. An OK reply is returned unparsed in ExpressPassthroughEventArgs.
        /// </summary>
        public async Task<EventArgs> SendRequestAsync(string passthroughMessage, int timeout)
        {
            Log.Enter(this.RequestGuid);

            var sendStateObject = new SendStateObject(timeout, 0, this.RequestGuid)
                                      {
                                          PassthroughRequest = passthroughMessage
                                      };

            Log.Exit(this.RequestGuid);

            return await this.SendRequestAsync(sendStateObject);
        }

        /// <summary>
        /// One HttpClient serves all instances and calls. Per-request limits come from the
        /// cancellation token in the private SendRequestAsync, but the client's own Timeout (100
        /// seconds unless changed) still caps every send.
        /// </summary>
        private static HttpClient httpClient;

        static Express()
        {
            // Overwrites the process-wide protocol list with TLS 1.2 only. This affects every
            // connection that reads ServicePointManager, not only those made by this class, and it
            // runs once, before the first use of the type.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            httpClient = new HttpClient();
        }

        /// <summary>
        /// One pass of a send, used both for the first request and for each reversal started by the
        /// timer. Every exception is caught and routed to HandleEndOfSend, so the task does not
        /// fault for send errors, and the state reached before the failure decides whether a
        /// reversal follows.
        /// </summary>
        private async Task<EventArgs> SendRequestAsync(SendStateObject sendStateObject)
        {
            
            try
            {
                // Passthrough sends leave RequestMessage untouched. Otherwise any Response left on
                // the request from an earlier pass is cleared before the request is turned into
                // text.
                if (string.IsNullOrEmpty(sendStateObject.PassthroughRequest))
                {
                    RequestMessage.Response = null;
                }

                // The host is chosen from the message's own namespace and TestMode, so a reversal
                // message is routed by its namespace. A passthrough send still reads
                // RequestMessage here, so a null RequestMessage ends the send with an Unknown
                // error before anything is posted.
                var httpUrl = new Uri(HostUrlFactory.GetHostUrl(RequestMessage.Namespace, TestMode));

                Log.Debug($"{nameof(Express)}.cs: Sending message to host url:{httpUrl}", RequestGuid);

                var httpRequest = new HttpRequestMessage(HttpMethod.Post, httpUrl);
                var requestMessage = string.IsNullOrEmpty(sendStateObject.PassthroughRequest)
                                         ? RequestMessage.ToString()
                                         : sendStateObject.PassthroughRequest;
                // The body is posted as UTF-8 text/xml, whether it came from
                // RequestMessage.ToString() or from the passthrough string.
                httpRequest.Content = new StringContent(requestMessage, Encoding.UTF8, "text/xml");

                sendStateObject.WebRequestAborted = false;
                // From here on, a failure means the host may have received the request, and
                // HandleEndOfSend treats it as an unclear outcome. Failures before this line, such
                // as a bad host URL, leave the state at SettingUpRequest and never trigger a
                // reversal.
                sendStateObject.SendState = SendState.WaitingResponse;

                // Timeout is in milliseconds: the first send uses the caller's value and reversals
                // use SystemReversalTimeout. When the token fires, SendAsync throws an
                // OperationCanceledException, which lands in the Unknown branch below while the
                // state is still WaitingResponse. A negative value other than -1 throws
                // ArgumentOutOfRangeException here, with the same result.
                using (var timeoutSource = new CancellationTokenSource(sendStateObject.Timeout))
                {
                    var httpResponse = await httpClient.SendAsync(httpRequest, timeoutSource.Token);
                    // The body is read for every status code, and HandleResponse decides what a
                    // non-OK status means.
                    var responseText = await httpResponse.Content.ReadAsStringAsync();
                    return HandleResponse(sendStateObject, httpResponse, responseText);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Express send request exception", ex, RequestGuid);
                SendReceiveException sendReceiveException;
                // Only these three exception types are reported as SendReceiveError; anything
                // else, including a timeout cancellation, becomes Unknown. In both cases the state
                // set before the failure is kept for HandleEndOfSend.
                if (ex is ProtocolViolationException || ex is InvalidOperationException
                    || ex is HttpRequestException)
                {
                    sendReceiveException = new SendReceiveException("Error sending/receiving reqeust/response", ex, ExpressErrorCode.SendReceiveError);
                }
                else
                {
                    sendReceiveException = new SendReceiveException("Unknow error", ex, ExpressErrorCode.Unknown);
                }

                Log.Error("Express send request error", sendReceiveException, RequestGuid);

                return HandleEndOfSend(sendStateObject, sendReceiveException);
            }
        }

        /// <summary>
        /// Maps the HTTP reply onto a SendState and, for a normal send, onto ResponseMessage, then
        /// lets HandleEndOfSend build the result. It returns null rather than an EventArgs when the
        /// state object is null or WebRequestAborted is set.
        /// </summary>
        private EventArgs HandleResponse(SendStateObject sendStateObject, HttpResponseMessage httpResponse, string responseMessage)
        {
            if (sendStateObject == null)
            {
                return null;
            }

            if (sendStateObject.WebRequestAborted)
            {
                return null;
            }

            SendReceiveException sendReceiveException = null;
            try
            {
                // ParsingResponse still counts as an unclear outcome, so a non-OK status or a
                // parse failure below leads to reversal handling.
                sendStateObject.SendState = SendState.ParsingResponse;

                if (httpResponse == null)
                {
                    sendReceiveException = new SendReceiveException("HTTP response is error: response is null", ExpressErrorCode.StatusCodeError);
                }
                else if (httpResponse.StatusCode != HttpStatusCode.OK)
                {
                    sendReceiveException = new SendReceiveException("HTTP response is error: " + httpResponse.ReasonPhrase, ExpressErrorCode.StatusCodeError);
                }
                else if (!string.IsNullOrEmpty(sendStateObject.PassthroughRequest))
                {
                    // An OK passthrough reply is kept as raw text and never parsed, so its content
                    // does not affect the state.
                    sendStateObject.PassthroughResponse = responseMessage;
                    sendStateObject.SendState = SendState.PassthroughComplete;
                }
                else
                {
                    // Message.MessageFromXml chooses the concrete response type. An
                    // InvalidOperationException thrown from it is reported below as
                    // SerializeDeserializeError.
                    ResponseMessage = Message.MessageFromXml(responseMessage);
                    LogHelpfulResponseDetails(ResponseMessage);
                    // A parsed message whose Response is null throws NullReferenceException here.
                    // That is reported as Unknown and, because the state is still ParsingResponse,
                    // it leads to reversal handling.
                    ResponseMessage.Response.TestCertification = TestMode;
                    ResponseMessage.Response.Type = ResponseMessage.GetType();
                    // Only CommunicationError and HostError send the transaction to reversal.
                    // Every other response code ends as Done and is returned as a completed
                    // response.
                    if (ResponseMessage.Response.ExpressResponseCode != ResponseCode.CommunicationError
                        && ResponseMessage.Response.ExpressResponseCode != ResponseCode.HostError)
                    {
                        sendStateObject.SendState = SendState.Done;
                    }
                    else
                    {
                        sendStateObject.SendState = SendState.SystemReversal;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Express response exception", ex, RequestGuid);
                // Exception types are checked in order. Here InvalidOperationException is read as
                // a serialization failure, unlike in SendRequestAsync, where it counts as a send
                // error.
                if (ex is ProtocolViolationException || ex is NotSupportedException
                    || ex is HttpRequestException)
                {
                    sendReceiveException = new SendReceiveException("Error sending/receiving reqeust/response", ex, ExpressErrorCode.SendReceiveError);
                }
                else if (ex is InvalidOperationException)
                {
                    sendReceiveException = new SendReceiveException("Error serializing/deserializing request/response", ex, ExpressErrorCode.SerializeDeserializeError);
                }
                else
                {
                    sendReceiveException = new SendReceiveException("Unknow error", ex, ExpressErrorCode.Unknown);
                }
            }

            if (sendReceiveException != null)
            {
                Log.Error("Express response error", sendReceiveException);
            }

            return HandleEndOfSend(sendStateObject, sendReceiveException);
        }

        /// <summary>
        /// Writes the main response codes and the transaction id at Info level. Each value uses
        /// null-conditional access, so a null Response or Transaction logs an empty value instead
        /// of throwing.
        /// </summary>
        private void LogHelpfulResponseDetails(Message responseMessage)
        {
            Log.Info("-------------- Response Details --------------");
            if (responseMessage == null)
            {
                Log.Info("Response message is null, no details to log.");
                Log.Info("----------------------------------------------");
                return;
            }

            Log.Info($"ExpressResponseCode: {responseMessage.Response?.ExpressResponseCode}");
            Log.Info($"ExpressResponseMessage: {responseMessage.Response?.ExpressResponseMessage}");
            Log.Info($"HostResponseCode: {responseMessage.Response?.HostResponseCode}");
            Log.Info($"HostResponseMessage: {responseMessage.Response?.HostResponseMessage}");
            Log.Info($"ProcessorName: {responseMessage.Response?.Transaction?.ProcessorName}");
            Log.Info($"TransactionId: {responseMessage.Response?.Transaction?.TransactionId}");

            Log.Info("----------------------------------------------");
        }

        /// <summary>
        /// Final step of every pass, reached from both the success path and the exception paths.
        /// The states WaitingResponse through SystemReversal mean the request may have reached the
        /// host without a usable answer; SettingUpRequest, Done and PassthroughComplete fall
        /// outside that range.
        /// </summary>
        private EventArgs HandleEndOfSend(SendStateObject sendStateObject, SendReceiveException error)
        {
            // Relies on the numeric order of SendState.
            if (sendStateObject.SendState >= SendState.WaitingResponse && sendStateObject.SendState <= SendState.SystemReversal)
            {
                // With a limit of 0 or less, no automatic reversal is made. The caller is told the
                // transaction needs reversing, with the earlier error wrapped inside.
                if (sendStateObject.AutoReversalRetryLimit <= 0)
                {
                    error = new SendReceiveException("Transaction needs to be reversed", error, ExpressErrorCode.NeedsReversal);
                }
                else
                {
                    var reversalRetried = false;
                    // Already in a reversal pass, so this reversal attempt failed. The limit
                    // counts down, and another reversal is scheduled only while the count stays
                    // above zero; with a limit of 1 it drops to 0 and no further send is made.
                    if (sendStateObject.AutoReversalInProgress)
                    {
                        sendStateObject.AutoReversalRetryLimit--;
                        if (sendStateObject.AutoReversalRetryLimit > 0)
                        {
                            Log.Info("Express end of send reversal limit=" + sendStateObject.AutoReversalRetryLimit, this.RequestGuid);

                            // The same reversal message is sent again after the wait, with a new
                            // timer replacing the previous one on the state object.
                            this.ResponseMessage = null;
                            sendStateObject.Timeout = Express.SystemReversalTimeout;
                            sendStateObject.ReversalTimer = new Timer(SystemReversalTimerCallbackAsync, sendStateObject, SystemReversalWaitTime, Timeout.Infinite);
                            reversalRetried = true;
                        }
                    }

                    // First unclear outcome of the first request: the state object switches into
                    // reversal mode and RequestMessage is replaced with its reversal. Once
                    // AutoReversalInProgress is set, this block never runs again for the same
                    // state object, so at most one reversal message is built.
                    if (!reversalRetried && !sendStateObject.AutoReversalInProgress)
                    {
                        Log.Info("Express end of send setting up auto reversal, limit=" + sendStateObject.AutoReversalRetryLimit, this.RequestGuid);

                        sendStateObject.AutoReversalInProgress = true;
                        Message reversalMessage = this.RequestMessage.CreateReversal();
                        // No reversal could be built for this message, so no timer is started and
                        // the caller gets NeedsReversal.
                        if (reversalMessage == null)
                        {
                            error = new SendReceiveException("Express end of send error creating reversal message", ExpressErrorCode.NeedsReversal);
                        }
                        else
                        {
                            this.RequestMessage = reversalMessage;
                            // ReversalType is set to System on the reversal's Transaction, and a
                            // Transaction is created first if the reversal message has none.
                            if (RequestMessage.Transaction == null)
                            {
                                RequestMessage.Transaction = new Transaction();
                            }

                            this.RequestMessage.Transaction.ReversalType = TransactionReversalType.System;
                            // ResponseMessage is cleared, and the reversal send runs after
                            // SystemReversalWaitTime, with SystemReversalTimeout as its own limit.
                            this.ResponseMessage = null;
                            sendStateObject.Timeout = Express.SystemReversalTimeout;
                            Log.Info("Express end of send starting reversal wait timer, timeout=" + SystemReversalWaitTime, this.RequestGuid);

                            sendStateObject.ReversalTimer = new Timer(SystemReversalTimerCallbackAsync, sendStateObject, Express.SystemReversalWaitTime, Timeout.Infinite);
                        }
                    }
                }
            }

            // Every pass made while a reversal is in progress ends with an error result, never
            // ExpressCompletedEventArgs. In the pass that has just scheduled the reversal,
            // ResponseMessage is null, so the caller receives NeedsReversal while the reversal
            // itself runs later on the timer.
            if (sendStateObject.AutoReversalInProgress)
            {
                if (error == null && ResponseMessage != null)
                {
                    if (ResponseMessage.Response.ExpressResponseCode != ResponseCode.CommunicationError
                        && ResponseMessage.Response.ExpressResponseCode != ResponseCode.HostError)
                    {
                        error = new SendReceiveException(
                            "Error communicating to the processor. Transaction will be reversed.",
                            ExpressErrorCode.ProcessorCommunicationError);
                    }
                    else
                    {
                        error = new SendReceiveException(
                            "Transaction was reversed because of a communication error",
                            ExpressErrorCode.Reversed);
                    }
                }
                else
                {
                    // could not do the reversal give the exception needs reversal
                    error = new SendReceiveException(
                        "A reversal was attempted, but failed, the transaction needs to be reversed",
                        error,
                        ExpressErrorCode.NeedsReversal);
                }
            }

            // Result precedence: any error comes first, then a passthrough reply, then the parsed
            // response with its runtime type.
            var e = new EventArgs();
            if (error != null)
            {
                Log.Error("Express end of send exception", error, this.RequestGuid);

                e = new ExpressErrorEventArgs(error);
            }
            else if (sendStateObject.SendState == SendState.PassthroughComplete)
            {
                e = new ExpressPassthroughEventArgs(sendStateObject.PassthroughResponse);
            }
            else
            {
                 // Reached only when a normal send ends as Done without error, which means
                 // HandleResponse has set ResponseMessage.
                 e = new ExpressCompletedEventArgs(ResponseMessage.GetType(), ResponseMessage.Response); 
            }

            return e;

        }

        /// <summary>
        /// Runs on a thread-pool thread when the reversal timer fires. As an async void method, its
        /// EventArgs result is discarded, so reversal outcomes reach only the log and this
        /// instance's ResponseMessage. A failed reversal may schedule the next timer through
        /// HandleEndOfSend.
        /// </summary>
        private async void SystemReversalTimerCallbackAsync(object state)
        {
            var sendStateObject = state as SendStateObject;
            await this.SendRequestAsync(sendStateObject);
        }

        /// <summary>
        /// Per-send state, created by a public SendRequestAsync overload and carried through every
        /// reversal pass, so the retry count and the reversal flag survive between timer callbacks.
        /// </summary>
        private class SendStateObject
        {
            private SendState sendState;
            private Guid RequestGuid;

            internal SendStateObject(int timeout, int autoReversalRetryLimit, Guid requestGuid)
            {
                this.SendState = SendState.SettingUpRequest;
                this.Timeout = timeout;

                this.AutoReversalRetryLimit = autoReversalRetryLimit;
                this.AutoReversalInProgress = false;
                this.PassthroughRequest = null;
                this.WebRequestAborted = false;

                this.RequestGuid = requestGuid;
            }

            internal int AutoReversalRetryLimit { get; set; }

            internal bool AutoReversalInProgress { get; set; }

            /// <summary>
            /// Each change is logged together with the name of the method that assigned it, taken
            /// from the caller's stack frame.
            /// </summary>
            internal SendState SendState
            {
                get
                {
                    return this.sendState;
                }

                set
                {
                    var sf = new StackFrame(1);
                    var callingMethod = sf.GetMethod();
                    Log.Info($"Express state changing from {this.sendState} to {value} in {callingMethod.Name}", this.RequestGuid);

                    this.sendState = value;
                }
            }

            /// <summary>
            /// Holds the pending reversal timer; each retry assigns a new one.
            /// </summary>
            internal Timer ReversalTimer { get; set; }

            internal Timer SendReceiveTimer { get; set; }

            /// <summary>
            /// Milliseconds for the cancellation token of the next pass. It switches to
            /// SystemReversalTimeout once reversals start.
            /// </summary>
            internal int Timeout { get; set; }

            internal HttpWebRequest WebRequest { get; set; }

            /// <summary>
            /// Checked by HandleResponse, which returns null when it is true. SendRequestAsync
            /// resets it to false at the start of each pass.
            /// </summary>
            internal bool WebRequestAborted { get; set; }

            /// <summary>
            /// A non-empty value selects passthrough handling at every step of the send.
            /// </summary>
            internal string PassthroughRequest { get; set; }

            internal string PassthroughResponse { get; set; }
        }

        /// <summary>
        /// Values are compared as numbers in HandleEndOfSend. WaitingResponse, ParsingResponse and
        /// SystemReversal must stay contiguous and lie between SettingUpRequest and Done, or the
        /// reversal check changes meaning.
        /// </summary>
        private enum SendState
        {
            SettingUpRequest = 0,
            WaitingResponse,
            ParsingResponse,
            SystemReversal,
            Done,
            PassthroughComplete
        }

        /// <summary>
        /// Delay in milliseconds before the timer starts each reversal send.
        /// </summary>
        public const int SystemReversalWaitTime = 5000;

        /// <summary>
        /// Cancellation limit in milliseconds for each reversal send; it replaces the caller's
        /// timeout.
        /// </summary>
        public const int SystemReversalTimeout = 15000;

        /// <summary>
        /// Set only by the constructors that take a Guid. It is passed to log calls and to each
        /// SendStateObject.
        /// </summary>
        private readonly Guid RequestGuid;
    }
}
