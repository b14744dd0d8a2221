/*
 * Turns host transaction data into Express request messages, sends them and reports each outcome
 * through the base host's completed and error events rather than through return values. The public
 * Process...Async methods each build a dedicated transaction processor around this host and one
 * request, await it and dispose it. ProcessTransactionAsync is the shared message builder: it asks
 * RequestMessageFactory for the concrete message, then fills terminal, transaction, card, address,
 * token, PIN and industry sections according to that message's runtime type. SendRequestAsync
 * awaits the Express exchange and routes the result to HandleExpressCompleted or
 * HandleExpressErrorEvent, which translate Express codes into host codes before raising the event.
 * The card helpers pick among encrypted and clear chip, swiped and keyed inputs and validate debit
 * rules before any card field is written.
 */
using AutoMapper;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Hosts.Express.Helpers;
using TriPos.Hosts.Express.Messages;
using TriPos.Hosts.Express.TransactionProcessors;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Hosts.Express
{
    /// <summary>
    /// This class is used to communicate with the Velterex Express Host.
    /// </summary>
    public class ExpressHost : Host
    {
        /// <summary>
        /// Retry limit handed to the Express send call; the two shorter constructors default it to
        /// 1. It also feeds the expressEventTimeout calculation in the constructor.
        /// </summary>
        private readonly int autoReversalRetryLimit;
        /// <summary>
        /// Computed once in the constructor from the request timeout and the retry limit. With the
        /// default limit of 1 it is 65000 + 1 * 70 + 5000 = 70070.
        /// </summary>
        private readonly int expressEventTimeout;
        /// <summary>
        /// Timeout passed to Express.SendRequestAsync for both built requests and passthrough
        /// requests.
        /// </summary>
        private const int ExpressRequestTimeout = 65000;        
        /// <summary>
        /// Configuration read while building messages: test mode in CreateRequest, the currency
        /// code in SetTransaction and SetHealthcare. It is also passed on to the forward sale
        /// processor.
        /// </summary>
        private readonly MasterConfig masterConfig;
        /// <summary>
        /// Identifier attached to this host's log entries and to the Express client used for
        /// passthrough requests. Built requests use hostData.RequestId instead. It is Guid.Empty
        /// when no request id was supplied.
        /// </summary>
        private readonly Guid RequestGuid;

        /// <summary>
        /// Shortest constructor: creates a new RequestMessageFactory, uses a reversal retry limit
        /// of 1 and supplies no request id, so RequestGuid is Guid.Empty.
        /// </summary>
        public ExpressHost(MasterConfig masterConfig, HostConnectionStatus hostConnectionStatus)
            : this(new RequestMessageFactory(), 1, masterConfig, hostConnectionStatus)
        {
        }

        /// <summary>
        /// Same as the full constructor but with a new RequestMessageFactory. When requestId is
        /// given, it must be a parsable Guid string.
        /// </summary>
        public ExpressHost(int autoReversalRetryLimit, MasterConfig masterConfig, HostConnectionStatus hostConnectionStatus, string requestId = null)
            : this(new RequestMessageFactory(), autoReversalRetryLimit, masterConfig, hostConnectionStatus, requestId)
        {
        }

        /// <summary>
        /// Full constructor. The EMV tag array and the connection status go to the base host. The
        /// fields are assigned in the body below, so a bad request id fails before the factory
        /// check runs.
        /// </summary>
        public ExpressHost(
            RequestMessageFactory requestMessageFactory,
            int autoReversalRetryLimit,
            MasterConfig masterConfig, 
            HostConnectionStatus hostConnectionStatus, 
            string requestId = null)
            : base(
                new[]
                {
                    EmvTag.AdditionalTerminalCapabilities,
                    EmvTag.AmountAuthorisedNumeric,
                    EmvTag.AmountOtherNumeric,
                    EmvTag.ApplicationCryptogram,
                    EmvTag.ApplicationIdentifierCard,
                    EmvTag.ApplicationIdentifierTerminal,
                    EmvTag.ApplicationInterchangeProfile,
                    EmvTag.ApplicationLabel,
                    EmvTag.ApplicationPreferredName,
                    EmvTag.ApplicationPrimaryAccountNumber,
                    EmvTag.ApplicationPrimaryAccountNumberSequenceNumber,
                    EmvTag.ApplicationPriorityIndicator,
                    EmvTag.ApplicationTransactionCounter,
                    EmvTag.ApplicationUsageControl,
                    EmvTag.ApplicationVersionNumberCard,
                    EmvTag.ApplicationVersionNumberTerminal,
                    EmvTag.CardholderVerificationMethodResults,
                    EmvTag.CryptogramInformationData,
                    EmvTag.CustomerExclusiveData,
                    EmvTag.DedicatedFileName,
                    EmvTag.FormFactorIndicator,
                    EmvTag.InterfaceDeviceSerialNumber,
                    EmvTag.IssuerActionCodeDefault,
                    EmvTag.IssuerActionCodeDenial,
                    EmvTag.IssuerActionCodeOnline,
                    EmvTag.IssuerApplicationData,
                    EmvTag.IssuerCodeTableIndex,
                    EmvTag.IssuerCountryCode,
                    EmvTag.IssuerScriptResults,
                    EmvTag.PointOfServiceEntryMode,
                    EmvTag.TerminalCapabilities,
                    EmvTag.TerminalCountryCode,
                    EmvTag.TerminalType,
                    EmvTag.TerminalVerificationResults,
                    EmvTag.TransactionCategoryCode,
                    EmvTag.TransactionCurrencyCode,
                    EmvTag.TransactionDate,
                    EmvTag.TransactionSequenceCounter,
                    EmvTag.TransactionStatusInformation,
                    EmvTag.TransactionTime,
                    EmvTag.TransactionType,
                    EmvTag.UnpredictableNumber,
                    EmvTag.ApplicationExpirationDate
                },
                hostConnectionStatus)
        {
            // A null or empty requestId gives Guid.Empty. Any other string goes through
            // Guid.Parse, which throws FormatException for a malformed value before the remaining
            // fields are set.
            RequestGuid = requestId.IsNullOrEmpty() ? Guid.Empty : Guid.Parse(requestId);
            this.masterConfig = masterConfig;
            // Rejects a null factory, because CreateRequest needs it to create every request
            // message.
            TriPos.Shared.Extensions.Extensions.ThrowIfArgIsNull(requestMessageFactory, nameof(requestMessageFactory));
            RequestMessageFactory = requestMessageFactory;
            this.autoReversalRetryLimit = autoReversalRetryLimit;
            // Adds 70 per allowed retry plus a fixed 5000 to the request timeout. A limit of 3
            // gives 65000 + 210 + 5000 = 70210.
            expressEventTimeout = ExpressRequestTimeout + (this.autoReversalRetryLimit * 70) + 5000;
        }

        /// <summary>
        /// Creates the concrete request message for each HostData in CreateRequest. The private
        /// setter is used only by the constructor.
        /// </summary>
        public RequestMessageFactory RequestMessageFactory { get; private set; }

        #region ExpressHost call implementations

        /// <summary>
        /// This method will process the reversal asynchronous.
        /// </summary>
        /// <param name="request">Refer to <see cref="ReversalRequestDto"/></param>
        /// <returns>Refer to <see cref="ReversalResponseDto"/></returns>
        public override async Task<ReversalResponseDto> ProcessReversalAsync(ReversalRequestDto request)
        {
            // Each Process...Async method follows this shape. A dedicated processor is built from
            // this host, the request and a fresh TriPOSMapper, and its result is awaited. The
            // using block disposes the processor whether the await finishes or throws. Log.Exit
            // runs only when it finishes.
            Log.Enter(request);
            ReversalResponseDto response;

            using (var hostProcessor = new ReversalHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        /// <summary>
        /// This method will process the offline approval as a forced transaction asynchronous.
        /// </summary>
        /// <param name="request">Refer to <see cref="CardForceOfflineRequestDto"/></param>
        /// <returns>Refer to <see cref="CardForceOfflineResponseDto"/></returns>
        public override async Task<CardForceOfflineResponseDto> ProcessOfflineApprovalAsForceAsync(CardForceOfflineRequestDto request)
        {
            // Forced offline approvals go through their own processor, with the same enter,
            // process, dispose and exit sequence as the reversal above.
            Log.Enter(request);
            CardForceOfflineResponseDto response;

            using (var hostProcessor = new CardForceOfflineHostProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<TransactionProcessResponse> ProcessForwardSaleAsync(HostData hostData)
        {
            // Forward sales take raw HostData instead of a request DTO. This is the only processor
            // in this host that also receives masterConfig.
            Log.Enter(hostData);
            TransactionProcessResponse response;

            using (ForwardSaleTransactionProcessor hostProcessor = new ForwardSaleTransactionProcessor(this, hostData, new TriPOSMapper(), masterConfig))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(hostData);

            return response;
        }

        public override async Task<PaymentAccountSaleResponseDto> ProcessPaymentAccountSaleAsync(PaymentAccountSaleRequestDto request)
        {
            Log.Enter(request);
            PaymentAccountSaleResponseDto response;

            // Payment account sale: same processor pattern, one processor per call, disposed
            // before returning.
            using (var hostProcessor = new PaymentAccountSaleHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<PaymentAccountRefundResponseDto> ProcessPaymentAccountRefundAsync(PaymentAccountRefundRequestDto request)
        {
            Log.Enter(request);
            PaymentAccountRefundResponseDto response;

            // Payment account refund, handled by its own processor in the same way.
            using (var hostProcessor = new PaymentAccountRefundHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<PaymentAccountAuthorizationResponseDto> ProcessPaymentAccountAuthorizationAsync(PaymentAccountAuthorizationRequestDto request)
        {
            Log.Enter(request);
            PaymentAccountAuthorizationResponseDto response;

            // Payment account authorization, handled by its own processor in the same way.
            using (var hostProcessor = new PaymentAccountAuthorizationHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<BinQueryResponseDto> ProcessBinQueryAsync(BinQueryRequestDto request, CardData cardData)
        {
            Log.Enter(request);
            BinQueryResponseDto response;

            // The BIN query processor receives the card data separately from the request DTO.
            using (var hostProcessor = new BinQueryHostTransactionProcessor(this, request, cardData, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData)
        {
            Log.Enter(request);
            CreateTokenResponseDto response;

            // Token creation from card data also passes the card data and the token provider named
            // in the request to the processor.
            using (var hostProcessor = new CreateTokenHostTransactionProcessor(this, request, cardData, new TriPOSMapper(), request.TokenProvider))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<IncrementalAuthorizationResponseDto> ProcessIncrementalAuthorizationAsync(IncrementalAuthorizationRequestDto request)
        {
            Log.Enter(request);
            IncrementalAuthorizationResponseDto response;

            // Incremental authorization, handled by its own processor. Lodging data for this
            // message type is reduced later in SetLodging.
            using (var hostProcessor = new IncrementalAuthorizationHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<TransactionUpdateResponseDto> ProcessTransactionUpdateAsync(TransactionUpdateRequestDto request)
        {
            Log.Enter(request);
            TransactionUpdateResponseDto response;

            // Transaction update processor. ProcessTransactionAsync builds such a message with
            // only a transaction id and the issuer script results.
            using (var hostProcessor = new TransactionUpdateHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<ReturnResponseDto> ProcessReturnAsync(ReturnRequestDto request)
        {
            Log.Enter(request);
            ReturnResponseDto response;

            // Return processor. ProcessTransactionAsync gives returns transaction fields but no
            // card section.
            using (var hostProcessor = new ReturnHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<TransactionQueryResponseDto> ProcessTransactionQueryAsync(TransactionQueryRequestDto request)
        {
            Log.Enter(request);
            TransactionQueryResponseDto response;

            // Transaction query processor, same enter, process, dispose and exit shape.
            using (var hostProcessor = new TransactionQueryHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        #endregion

        /// <summary>
        /// Builds the Express request for hostData, stores its text on hostData and starts the
        /// send. The caller learns the outcome from OnHostCompleted or OnHostError, because the
        /// returned Task carries no value. Step order matters: SetTerminal runs before every branch
        /// that calls SetCard, because SetCard and ValidateCardData write into message.Terminal.
        /// Branches that drop the terminal do so only after SetCard has used it.
        /// </summary>
        public override Task ProcessTransactionAsync(HostData hostData)
        {
            Log.Enter(hostData);
            Log.Trace($"Processing transaction using the Express host", hostData);

            // The per-request Express client is keyed by hostData.RequestId, not by RequestGuid.
            // An empty id becomes Guid.Empty and a malformed one makes Guid.Parse throw.
            var express = new Express(hostData.RequestId.IsNullOrEmpty() ? Guid.Empty : Guid.Parse(hostData.RequestId));

            // Applies test mode and lets the factory pick and create the concrete message. Every
            // later step branches on that message's runtime type.
            CreateRequest(express, hostData);

            // Copies the billing and shipping address when hostData carries one. The AVS step
            // below may write the same two billing fields again.
            SetAddress(express.RequestMessage, hostData);

            // Terminal data is filled for every message, including types that clear it below. For
            // credit and debit reversals it reads Transaction.ReversalType, so those messages must
            // already have a Transaction from the factory.
            SetTerminal(express.RequestMessage, hostData);

            // Health checks go out with no terminal section at all.
            if (express.RequestMessage is HealthCheckMessage)
            {
                express.RequestMessage.Terminal = null;
            }
            else if (express.RequestMessage is PaymentAccountCreateMessage
                     || express.RequestMessage is PaymentAccountUpdateMessage
                     || express.RequestMessage is PaymentAccountDeleteMessage)
            {
                // Payment account create, update and delete messages get the account identifiers
                // and card data but no terminal. Terminal is cleared only after SetCard, which
                // needs it.
                SetPaymentAccount(express.RequestMessage, hostData);
                SetCard(express.RequestMessage, hostData);
                express.RequestMessage.Terminal = null;
            }
            else if (express.RequestMessage is CreditCardReturnMessage
                     || express.RequestMessage is CreditCardAuthorizationCompletionMessage
                     || express.RequestMessage is CreditCardIncrementalAuthorizationMessage
                     || express.RequestMessage is CreditCardVoidMessage)
            {
                // Returns, completions, incremental authorizations and voids get transaction
                // fields but no card section in this step.
                SetTransaction(express.RequestMessage, hostData);
            }
            else if (express.RequestMessage is TokenCreateWithTransIdMessage)
            {
                // SetTransaction stops after the transaction id for this message type, so the
                // request carries only that id and the token.
                SetTransaction(express.RequestMessage, hostData);
                SetToken(express.RequestMessage, hostData);
            }
            else if (express.RequestMessage is TokenCreateMessage)
            {
                // Token creation from card data sends the token and card section but no
                // transaction section.
                SetCreateToken(express.RequestMessage, hostData);
                SetCard(express.RequestMessage, hostData);
            }
            else if (express.RequestMessage is EnhancedBinQueryMessage)
            {
                // Enhanced BIN queries send only card data besides the terminal and address.
                SetCard(express.RequestMessage, hostData);
            }
            else if (express.RequestMessage is TransactionUpdateMessage)
            {
                // Transaction updates send only the transaction id and the encoded issuer script
                // results, with the terminal removed.
                if (express.RequestMessage.Transaction == null)
                {
                    express.RequestMessage.Transaction = new Transaction();
                }

                express.RequestMessage.Transaction.TransactionId = hostData.TransactionId;
                SetUpdateDetail(express.RequestMessage, hostData);
                express.RequestMessage.Terminal = null;
            }
            else
            {
                // All remaining message types get both the transaction amounts and the card
                // section.
                SetTransaction(express.RequestMessage, hostData);
                SetCard(express.RequestMessage, hostData);

                // Payment Account Transactions
                if (hostData.IsPaymentAccountTransaction)
                {
                    // For payment account transactions the account identifiers go into
                    // ExtendedParameters, not into the top-level PaymentAccount used by the
                    // account messages above.
                    SetPaymentAccountExtendedParameters(express.RequestMessage, hostData);
                }
            }

            // An EBT voucher also carries its EBT type and voucher number.
            if (express.RequestMessage is EbtVoucherMessage)
            {
                express.RequestMessage.Transaction.EbtType = hostData.EbtTypeIndex;
                express.RequestMessage.Transaction.VoucherNumber = hostData.EbtVoucherNumber;
            }

            if (express.RequestMessage is CreditCardAuthorizationMessage
                || express.RequestMessage is CreditCardSaleMessage
                || express.RequestMessage is CreditCardAvsOnlyMessage)
            {
                // AVS data goes only on authorizations, sales and AVS-only checks. SetAvs creates
                // an empty Address when none exists yet.
                SetAvs(express.RequestMessage, hostData);
            }

            if (express.RequestMessage is CreditCardAuthorizationMessage
                || express.RequestMessage is CreditCardSaleMessage)
            {
                // Healthcare amounts are attached only to credit authorizations and sales, and
                // only when the healthcare total is non-zero.
                SetHealthcare(express.RequestMessage, hostData);
            }

            if (express.RequestMessage is CreditCardSaleMessage
                || express.RequestMessage is CreditCardForceMessage
                || express.RequestMessage is CreditCardAuthorizationMessage
                || express.RequestMessage is CreditCardAuthorizationCompletionMessage
                || express.RequestMessage is CreditCardIncrementalAuthorizationMessage)
            {
                // Lodging data applies to sales, forces, authorizations, completions and
                // incremental authorizations. SetLodging then trims it for the two authorization
                // kinds.
                SetLodging(express.RequestMessage, hostData);
            }

            // Auto rental eligibility comes from the message's own IsAutoRentalCapable flag, not
            // from a type list here.
            if (express.RequestMessage.IsAutoRentalCapable)
            {
                SetAutoRental(express.RequestMessage, hostData);
            }

            if (express.RequestMessage is ITokenTransactionMessage)
            {
                // This runs after SetCard. For a token with an id, the card section built earlier
                // is replaced by one that holds only the expiry and the card logo.
                SetTokenTransaction(express.RequestMessage, hostData);
            }

            if (express.RequestMessage is DebitCardSaleMessage
                || express.RequestMessage is DebitCardReturnMessage
                || (hostData.CardData is ContactIccCardData && hostData.PinData != null))
            {
                // PIN data goes on debit sales and returns. For other messages it goes on only
                // when the card is a clear contact chip card and a PIN was captured.
                SetPin(express.RequestMessage, hostData);
            }

            // The serialized request is stored on hostData before the send starts, so it is kept
            // even if the send later fails.
            hostData.RawRequest = express.RequestMessage?.ToString();
            Log.Exit(hostData);

            // The returned task completes after SendRequestAsync has raised the completed or error
            // event, or raised nothing for a null result.
            return SendRequestAsync(express);
        }

        private void SetTokenTransaction(Message requestMessage, HostData hostData)
        {
            // Nothing changes unless the token has an id and a message exists. Expiry parts are
            // left-padded to two digits, so month "5" becomes "05". A null month or year stays
            // null.
            if (hostData.Token?.TokenID != null && requestMessage != null)
            {
                requestMessage.Token = hostData.Token;
                requestMessage.Card = new Card
                {
                    ExpirationMonth = hostData?.ExpirationMonth?.PadLeft(2, '0'),
                    ExpirationYear = hostData?.ExpirationYear?.PadLeft(2, '0'),
                    CardLogo = hostData.CardLogo
                };
            }
        }

        private void SetUpdateDetail(Message requestMessage, HostData hostData)
        {
            // Reuses an UpdateDetail that the factory may already have created. The update type is
            // always Update.
            if (requestMessage.UpdateDetail == null)
            {
                requestMessage.UpdateDetail = new UpdateDetail();
            }

            requestMessage.UpdateDetail.UpdateType = UpdateType.Update;

            using (var indexRetrieval = new MemoryStream())
            {
                // Only the issuer script results tag is sent, as a single TLV entry.
                // hostData.IssuerScriptResults itself must not be null, or ContainsKey throws.
                if (hostData.IssuerScriptResults.ContainsKey(EmvTag.IssuerScriptResults))
                {
                    var tlvBytes = TlvUtility.GetTlvBytes(EmvTag.IssuerScriptResults, hostData.IssuerScriptResults[EmvTag.IssuerScriptResults]);
                    indexRetrieval.Write(tlvBytes, 0, tlvBytes.Length);
                }
                else
                {
                    // A missing tag is only logged, with its hex tag number, and does not stop the
                    // update from being sent.
                    Log.Info(
                        $"Express required tag {EmvTag.IssuerScriptResults} (0x{(int)EmvTag.IssuerScriptResults:X2}) missing",
                        hostData);
                }

                // Holds the Base64 of the TLV bytes, or the Base64 of zero bytes when the tag was
                // absent.
                requestMessage.UpdateDetail.UpdateData = Convert.ToBase64String(indexRetrieval.ToArray());
            }
        }

        private void SetLodging(Message requestMessage, HostData hostData)
        {
            // Without lodging data the message's ExtendedParameters are left untouched.
            if (hostData.Lodging == null) return;

            if (requestMessage.ExtendedParameters == null)
            {
                requestMessage.ExtendedParameters = new ExtendedParameters();
            }

            // Duration uses the "0#" format, so 3 nights becomes "03" and 12 stays "12". Extra
            // charges are the integer values of each entry joined with no separator, so entries
            // with values 2 and 4 give "24". A null list makes Select throw. The property code
            // must be one of the four values GetValidPropertyCode maps, or the whole build aborts.
            requestMessage.ExtendedParameters.Lodging = new Lodging()
            {
                LodgingDuration = hostData.Lodging.Duration.ToString("0#"),
                LodgingPrestigiousPropertyCode = GetValidPropertyCode(hostData.Lodging.PrestigiousPropertyCode),
                LodgingSpecialProgramCode = hostData.Lodging.SpecialProgramCode.ParseToEnum<LodgingSpecialProgramCode>(),
                LodgingRoomAmount = hostData.Lodging.RoomAmount,
                LodgingExtraChargesDetail = string.Join(string.Empty, hostData.Lodging.ExtraChargesDetail.Select(e => (int)e)),
                LodgingAgreementNumber = hostData.Lodging.AgreementNumber,
                LodgingChargeType = hostData.Lodging.ChargeType.ParseToEnum<LodgingChargeType>(),
                LodgingCheckInDateEx = hostData.Lodging.CheckInDate,
                LodgingCheckOutDateEx = hostData.Lodging.CheckOutDate,
                LodgingCustomerName = hostData.Lodging.CustomerName,
                LodgingNoShowIndicator = (LodgingNoShowIndicator)(hostData.Lodging.NoShow ? 1 : 0),
            };

            // For plain authorizations the fields cleared here are left out of the lodging
            // section; duration, room amount and property code remain.
            if (requestMessage is CreditCardAuthorizationMessage)
            {
                requestMessage.ExtendedParameters.Lodging.LodgingCustomerName = null;
                requestMessage.ExtendedParameters.Lodging.LodgingAgreementNumber = null;
                requestMessage.ExtendedParameters.Lodging.LodgingCheckInDate = null;
                requestMessage.ExtendedParameters.Lodging.LodgingCheckOutDate = null;
                requestMessage.ExtendedParameters.Lodging.LodgingSpecialProgramCode = null;
                requestMessage.ExtendedParameters.Lodging.LodgingExtraChargesDetail = null;
                requestMessage.ExtendedParameters.Lodging.LodgingNoShowIndicator = null;
                requestMessage.ExtendedParameters.Lodging.LodgingChargeType = null;
            }

            // Incremental authorizations clear the same fields as authorizations and also drop the
            // prestigious property code.
            if (requestMessage is CreditCardIncrementalAuthorizationMessage)
            {
                requestMessage.ExtendedParameters.Lodging.LodgingCustomerName = null;
                requestMessage.ExtendedParameters.Lodging.LodgingAgreementNumber = null;
                requestMessage.ExtendedParameters.Lodging.LodgingCheckInDate = null;
                requestMessage.ExtendedParameters.Lodging.LodgingCheckOutDate = null;
                requestMessage.ExtendedParameters.Lodging.LodgingSpecialProgramCode = null;
                requestMessage.ExtendedParameters.Lodging.LodgingExtraChargesDetail = null;
                requestMessage.ExtendedParameters.Lodging.LodgingNoShowIndicator = null;
                requestMessage.ExtendedParameters.Lodging.LodgingChargeType = null;
                requestMessage.ExtendedParameters.Lodging.LodgingPrestigiousPropertyCode = null;
            }
        }

        private void SetAutoRental(Message requestMessage, HostData hostData)
        {
            // Without auto rental data the message's ExtendedParameters are left untouched.
            if (hostData.AutoRental == null) return;

            if (requestMessage.ExtendedParameters == null)
            {
                requestMessage.ExtendedParameters = new ExtendedParameters();
            }

            // A missing AdjustmentData gives a zero adjustment amount and no code or extra
            // charges. A missing ReturnData or PickupData leaves those fields null. Times use
            // HHmmss, so 14:05:09 becomes "140509". The drop-off date is the same value as the
            // return date. Rates and insurance are truncated, not rounded: 45.678 becomes 4567.8,
            // then 4567, then 45.67. The adjustment amount is rounded through an F2 string.
            requestMessage.ExtendedParameters.AutoRental = new AutoRental()
            {
                AutoRentalDuration = hostData.AutoRental.Duration.ToString("0#"),
                AutoRentalCustomerName = hostData.AutoRental.CustomerName,
                AutoRentalNoShowIndicator = hostData.AutoRental.NoShowIndicator.ParseToEnum<AutoRentalNoShowIndicator>(),
                AutoRentalVehicleClassCode = hostData.AutoRental.VehicleClassCode.ParseToEnum<AutoRentalVehicleClassCode>(),
                AutoRentalAgreementNumber = hostData.AutoRental.AgreementNumber,
                AutoRentalAuditAdjustmentAmount = hostData.AutoRental.AdjustmentData == null ? 0 : decimal.Parse(string.Format("{0:F2}", hostData.AutoRental.AdjustmentData.AuditAdjustmentAmount)),
                AutoRentalAuditAdjustmentCode = hostData.AutoRental.AdjustmentData?.AuditAdjustmentCode.ParseToEnum<AutoRentalAuditAdjustmentCode>(),
                AutoRentalExtraChargesDetail = hostData.AutoRental.AdjustmentData == null ? null : string.Join(string.Empty, hostData.AutoRental.AdjustmentData.ExtraChargesDetail.Select(e => (int)e)),
                AutoRentalDistance = hostData.AutoRental.ReturnData?.Distance.ToString(CultureInfo.InvariantCulture),
                AutoRentalDistanceUnit = hostData.AutoRental.ReturnData?.DistanceUnit.ParseToEnum<AutoRentalDistanceUnit>(),
                AutoRentalReturnDate = hostData.AutoRental.ReturnData?.Date?.ToString("yyyyMMdd"),
                AutoRentalReturnTime = hostData.AutoRental.ReturnData?.Date?.ToString("HHmmss"),
                AutoRentalDropoffDate = hostData.AutoRental.ReturnData?.Date?.ToString("yyyyMMdd"),
                AutoRentalReturnCity = hostData.AutoRental.ReturnData?.City,
                AutoRentalReturnCountryCode = hostData.AutoRental.ReturnData?.CountryCode,
                AutoRentalReturnLocationId = hostData.AutoRental.ReturnData?.LocationId,
                AutoRentalReturnState = hostData.AutoRental.ReturnData?.State,
                AutoRentalPickupCity = hostData.AutoRental.PickupData?.City,
                AutoRentalPickupCountryCode = hostData.AutoRental.PickupData?.CountryCode,
                AutoRentalPickupDate = hostData.AutoRental.PickupData?.Date?.ToString("yyyyMMdd"),
                AutoRentalPickupTime = hostData.AutoRental.PickupData?.Date?.ToString("HHmmss"),
                AutoRentalPickupLocation = hostData.AutoRental.PickupData?.Location,
                AutoRentalPickupState = hostData.AutoRental.PickupData?.State,
                AutoRentalDailyRentalRate = decimal.Truncate(new decimal(100) * hostData.AutoRental.DailyRentalRate) / new decimal(100),
                AutoRentalWeeklyRentalRate = decimal.Truncate(new decimal(100) * hostData.AutoRental.WeeklyRentalRate) / new decimal(100),
                AutoRentalInsuranceCharges = decimal.Truncate(new decimal(100) * hostData.AutoRental.InsuranceCharges) / new decimal(100)
            };
        }

        /// <summary>
        /// Maps the four known property code values one to one. Any other value throws
        /// ArgumentOutOfRangeException, which stops the message build in SetLodging.
        /// </summary>
        private LodgingPrestigiousPropertyCode GetValidPropertyCode(LodgingPrestigiousPropertyCodeDto dto)
        {
            switch (dto)
            {
                case LodgingPrestigiousPropertyCodeDto.NonParticipant:
                    return LodgingPrestigiousPropertyCode.NonParticipant;
                case LodgingPrestigiousPropertyCodeDto.FiveHundredDollarLimit:
                    return LodgingPrestigiousPropertyCode.DollarLimit500;
                case LodgingPrestigiousPropertyCodeDto.OneThousandDollarLimit:
                    return LodgingPrestigiousPropertyCode.DollarLimit1000;
                case LodgingPrestigiousPropertyCodeDto.OneThousandFiveHundredDollarLimit:
                    return LodgingPrestigiousPropertyCode.DollarLimit1500;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dto), dto, null);
            }
        }

        /// <summary>
        /// This method sends the asynchronous request.
        /// </summary>
        public virtual async Task SendRequestAsync(Express express)
        {
            // Awaits the overload below and then raises at most one event. A completed result goes
            // to HandleExpressCompleted and an error result to HandleExpressErrorEvent. Any other
            // non-null type becomes an Unknown host error, and a null result raises nothing.
            var tempE = await SendRequestAsync(express, ExpressRequestTimeout, autoReversalRetryLimit);

            switch (tempE)
            {
                case null:
                    return;
                // Type tests in when clauses select the handler, and the result is then cast to
                // the matching event type.
                case var _ when tempE is ExpressCompletedEventArgs:
                    HandleExpressCompleted((ExpressCompletedEventArgs)tempE, express);
                    break;
                case var _ when tempE is ExpressErrorEventArgs:
                    HandleExpressErrorEvent((ExpressErrorEventArgs)tempE);
                    break;
                default:
                    // Neither a completed nor an error result arrived, so callers still get an
                    // error event with an Unknown code.
                    Log.Error("Express host did not receive an expected event type");

                    var hostErrorEvent = new HostErrorEventArgs
                    {
                        HostErrorCode = TriPos.Hosts.Common.HostErrorCode.Unknown,
                        HostErrorMessage = "Did not receive an expected event type"
                    };

                    OnHostError(hostErrorEvent);
                    break;
            }
        }

        /// <summary>
        /// Virtual, so a derived host can replace the network exchange while the overload above
        /// keeps turning its result into events.
        /// </summary>
        public virtual Task<EventArgs> SendRequestAsync(Express express, int timeout, int reversalRetryLimit)
        {
            return express.SendRequestAsync(ExpressRequestTimeout, autoReversalRetryLimit);
        }

        /// <summary>
        /// This method handles all errors received from Express.
        /// </summary>
        internal void HandleExpressErrorEvent(ExpressErrorEventArgs errorEventArgs)
        {
            // Every Express failure is logged with the request Guid before it is translated. The
            // handler reads errorEventArgs.Exception without a null check.
            Log.Error("Express host request failed", errorEventArgs.Exception, RequestGuid);

            var hostErrorEvent = new HostErrorEventArgs
            {
                HostErrorMessage = errorEventArgs.Exception.Message
            };

            Log.Error($"Express host request failed error code: {errorEventArgs.Exception.ErrorCode}", RequestGuid);

            // Each listed Express error code maps to the host code of the same name. Any unlisted
            // code becomes Unknown, so the event always carries a code.
            switch (errorEventArgs.Exception.ErrorCode)
            {
                case ExpressErrorCode.DecodeError:
                    hostErrorEvent.HostErrorCode = TriPos.Hosts.Common.HostErrorCode.DecodeError;
                    break;

                case ExpressErrorCode.NeedsReversal:
                    hostErrorEvent.HostErrorCode = TriPos.Hosts.Common.HostErrorCode.NeedsReversal;
                    break;

                case ExpressErrorCode.Reversed:
                    hostErrorEvent.HostErrorCode = TriPos.Hosts.Common.HostErrorCode.Reversed;
                    break;

                case ExpressErrorCode.SendReceiveError:
                    hostErrorEvent.HostErrorCode = TriPos.Hosts.Common.HostErrorCode.SendReceiveError;
                    break;

                case ExpressErrorCode.SerializeDeserializeError:
                    hostErrorEvent.HostErrorCode = TriPos.Hosts.Common.HostErrorCode.SerializeDeserializeError;
                    break;

                case ExpressErrorCode.StatusCodeError:
                    hostErrorEvent.HostErrorCode = TriPos.Hosts.Common.HostErrorCode.StatusCodeError;
                    break;

                case ExpressErrorCode.ProcessorCommunicationError:
                    hostErrorEvent.HostErrorCode = TriPos.Hosts.Common.HostErrorCode.ProcessorCommunicationError;
                    break;

                default:
                    hostErrorEvent.HostErrorCode = TriPos.Hosts.Common.HostErrorCode.Unknown;
                    break;

            }

            Log.Error($"Express host request failed host error code: {hostErrorEvent.HostErrorCode}");

            // Raised once per error, after both the Express and the translated host codes are
            // logged.
            OnHostError(hostErrorEvent);
        }

        /// <summary>
        /// This method handles the completed response from Express.
        /// </summary>
        public void HandleExpressCompleted(ExpressCompletedEventArgs completedEventArgs, Express express)
        {
            // Copies the Express response into a host completed event section by section. Sections
            // absent from the response leave their event fields at their defaults.
            Log.Enter(RequestGuid);
            Log.Trace($"Express response message: {completedEventArgs.Response.ExpressResponseMessage}", RequestGuid);

            // A null Express response code becomes an empty string, and otherwise the enum's
            // integer value as text. TransactionUpdateRequired is true for any non-zero value. The
            // raw response text comes from express.ResponseMessage, so that message must be set.
            var hostCompletedEvent = new HostCompletedEventArgs
            {
                ExpressResponseCode = completedEventArgs.Response.ExpressResponseCode == null ? string.Empty : ((int)completedEventArgs.Response.ExpressResponseCode).ToString(),
                ExpressResponseMessage = completedEventArgs.Response.ExpressResponseMessage,
                HostRawResponse = express.ResponseMessage.ToString(),
                HostResponseCode = completedEventArgs.Response.HostResponseCode,
                HostResponseMessage = completedEventArgs.Response.HostResponseMessage,
                HostTransactionDateTime = completedEventArgs.Response.ExpressTransactionDateTimeEx,
                TransactionUpdateRequired = completedEventArgs.Response.TransactionUpdateRequired != 0
            };

            // The token is copied only when the response has one, so the event's own default stays
            // otherwise.
            if (completedEventArgs.Response.Token != null)
            {
                hostCompletedEvent.Token = completedEventArgs.Response.Token;
            }

            hostCompletedEvent.ReportingDataItems = completedEventArgs.Response.ReportingData;

            // Transaction id, approval, amounts, reference and balance come only from the
            // response's transaction section.
            if (completedEventArgs.Response.Transaction != null)
            {
                hostCompletedEvent.TransactionId = completedEventArgs.Response.Transaction.TransactionId;
                hostCompletedEvent.ApprovalNumber = completedEventArgs.Response.Transaction.ApprovalNumber;
                hostCompletedEvent.HostApprovedAmount = completedEventArgs.Response.Transaction.ApprovedAmount;
                hostCompletedEvent.ReferenceNumber = completedEventArgs.Response.Transaction.ReferenceNumber;
                hostCompletedEvent.HostBalanceAmount = completedEventArgs.Response.Transaction.BalanceAmount;
                hostCompletedEvent.HostBalanceCurrencyCode = completedEventArgs.Response.Transaction.BalanceCurrencyCode;
            }

            // Payment account id, reference number and brand come only from the response's payment
            // account section.
            if (completedEventArgs.Response.PaymentAccount != null)
            {
                hostCompletedEvent.PaymentAccountId = completedEventArgs.Response.PaymentAccount.PaymentAccountId;
                hostCompletedEvent.PaymentAccountReferenceNumber = completedEventArgs.Response.PaymentAccount.PaymentAccountReferenceNumber;
                hostCompletedEvent.HostPaymentBrand = completedEventArgs.Response.PaymentAccount.PaymentBrand;
            }

            if (completedEventArgs.Response.Card != null)
            {
                hostCompletedEvent.CardLogo = completedEventArgs.Response.Card.CardLogo;

                if (completedEventArgs.Response.Card.CardNumberMasked != null)
                {
                    // The masked number uses '*' and loses its hyphens, so "xxxx-xxxx-xxxx-1234"
                    // becomes "************1234".
                    hostCompletedEvent.HostCardNumberMasked = completedEventArgs.Response.Card.CardNumberMasked.Replace('x', '*').Replace("-", string.Empty);
                }

                hostCompletedEvent.AvsResponseCode = completedEventArgs.Response.Card.AvsResponseCode;
                hostCompletedEvent.ExpirationYear = completedEventArgs.Response.Card.ExpirationYear;
                hostCompletedEvent.ExpirationMonth = completedEventArgs.Response.Card.ExpirationMonth;
                hostCompletedEvent.TruncatedCardNumber = completedEventArgs.Response.Card.TruncatedCardNumber;

                // EMV data arrives as Base64 and is parsed into TLV tags. Blank data leaves
                // HostEmvTags unset, and invalid Base64 makes FromBase64String throw before the
                // event is raised.
                if (!string.IsNullOrWhiteSpace(completedEventArgs.Response.Card.EmvData))
                {
                    var emvDataBytes = Convert.FromBase64String(completedEventArgs.Response.Card.EmvData);
                    hostCompletedEvent.HostEmvTags = TlvUtility.ParseTlvData(emvDataBytes);
                }
            }

            Log.Trace($"Express response code: {completedEventArgs.Response.ExpressResponseCode}", RequestGuid);

            // Listed response codes map to the host code of the same name, and DuplicateApproved
            // also becomes Duplicate. A null or unlisted code becomes Unknown.
            switch (completedEventArgs.Response.ExpressResponseCode)
            {
                case ResponseCode.Approved:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.Approved;
                    break;

                case ResponseCode.ApprovedExceptCashback:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.ApprovedExceptCashback;
                    break;

                case ResponseCode.Decline:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.Decline;
                    break;

                case ResponseCode.DuplicateApproved:
                case ResponseCode.Duplicate:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.Duplicate;
                    break;

                case ResponseCode.ExpiredCard:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.ExpiredCard;
                    break;

                case ResponseCode.InvalidData:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.InvalidData;
                    break;

                case ResponseCode.PartialApproval:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.PartialApproval;
                    break;

                case ResponseCode.PickUpCard:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.PickUpCard;
                    break;

                case ResponseCode.ReferralCallIssuer:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.ReferralCallIssuer;
                    break;

                default:
                    hostCompletedEvent.TriPosHostResponseCode = TriPos.Hosts.Common.TriPosHostResponseCode.Unknown;
                    break;
            }

            Log.Trace($"Express host response code: {hostCompletedEvent.TriPosHostResponseCode}", RequestGuid);

            // Enhanced BIN data is passed through whether or not the message was a BIN query.
            hostCompletedEvent.EnhancedBin = completedEventArgs.Response.EnhancedBin;

            // Raise completed event.
            OnHostCompleted(hostCompletedEvent);
        }
        
        public override async Task<VoidResponseDto> ProcessVoidAsync(VoidRequestDto request)
        {
            Log.Enter(request);

            VoidResponseDto response;

            // Void processor, same enter, process, dispose and exit shape. ProcessTransactionAsync
            // sends voids with transaction fields but no card section.
            using (var hostProcessor = new VoidHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<UpdatePaymentAccountNoCardDataResponseDto> ProcessPaymentAccountUpdateAsync(UpdatePaymentAccountNoCardDataRequestDto request)
        {
            Log.Enter(request);

            UpdatePaymentAccountNoCardDataResponseDto response;

            // Payment account update without card data, handled by its own processor.
            using (var hostProcessor = new UpdatePaymentAccountNoCardDataHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);
            
            return response;
        }

        public override async Task<DeletePaymentAccountResponseDto> ProcessPaymentAccountDeleteAsync(DeletePaymentAccountRequestDto request)
        {
            Log.Enter(request);

            DeletePaymentAccountResponseDto response;

            // Payment account delete, handled by its own processor. ProcessTransactionAsync sends
            // such messages without a terminal section.
            using (var hostProcessor = new DeletePaymentAccountHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenWithTransIdRequestDto request)
        {
            Log.Enter(request);

            CreateTokenResponseDto response;

            // Token creation from an earlier transaction id. It uses its own processor and the
            // token provider from the request.
            using (var hostProcessor = new CreateTokenWithTransIdHostTransactionProcessor(this, request, new TriPOSMapper(), request.TokenProvider))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task ProcessPassthroughAsync(string passthroughMessage, TestModeDto testCertification)
        {
            // Sends a raw caller-supplied message instead of a built one. Test mode comes from the
            // argument rather than masterConfig, and the client is keyed by the constructor's
            // RequestGuid.
            var express = new Express(RequestGuid)
            {
                TestMode = testCertification
            };

            var tempE = await express.SendRequestAsync(passthroughMessage, ExpressRequestTimeout);

            switch (tempE)
            {
                // Errors here carry only the exception message; no host error code is set, unlike
                // in HandleExpressErrorEvent.
                case var _ when tempE is ExpressErrorEventArgs:
                    var error = (ExpressErrorEventArgs) tempE;

                    var hostErrorEvent = new HostErrorEventArgs
                    {
                        HostErrorMessage = error.Exception.Message
                    };

                    OnHostError(hostErrorEvent);
                    break;

                default:
                    // Any result that is not an error is read as a passthrough result, and its raw
                    // response text becomes HostResponseMessage.
                    var passthrough = tempE as ExpressPassthroughEventArgs;

                    var hostCompletedEvent = new HostCompletedEventArgs
                    {
                        HostResponseMessage = passthrough.Response
                    };

                    OnHostCompleted(hostCompletedEvent);
                    break;
            }
        }

        public override async Task<HostStatusResponseDto> GetHostStatusAsync(HostStatusRequestDto hostStatusRequestDto)
        {
            Log.Enter(hostStatusRequestDto);

            HostStatusResponseDto response;

            // Host status check, handled by its own processor in the same pattern.
            using (var hostProcessor = new HostStatusHostTransactionProcessor(this, hostStatusRequestDto, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(hostStatusRequestDto);

            return response;
        }

        private void CreateRequest(Express express, HostData hostData)
        {
            // Test mode always comes from configuration for built requests.
            express.TestMode = masterConfig.Application.TestMode;

            // Application identity is rebuilt from hostData for each request.
            var application = new Application(
                hostData.Application.ApplicationId,
                hostData.Application.ApplicationName,
                hostData.Application.ApplicationVersion,
                hostData.Application.TriPosName,
                hostData.Application.TriPosVersion);

            // The credentials use the account id, token and acceptor id from hostData, with null
            // as the fourth argument.
            var credentials = new Credentials(hostData.Credentials.AccountId, hostData.Credentials.AccountToken, hostData.Credentials.AcceptorId, null);

            // The factory assigns the concrete request message to express. Every step after
            // CreateRequest reads express.RequestMessage, so it must be set here.
            RequestMessageFactory.SetRequestMessage(express, hostData, credentials, application);
        }

        private void SetTransaction(Message message, HostData hostData)
        {
            // Reuses a Transaction the factory may already have filled, such as one carrying a
            // reversal type.
            if (message.Transaction == null)
            {
                message.Transaction = new Transaction();
            }

            message.Transaction.TransactionId = hostData.TransactionId;

            // Token creation from a transaction id needs only the id, so no amounts or flags are
            // added.
            if (message is TokenCreateWithTransIdMessage)
            {
                return;
            }

            // Each amount is rounded to two decimals through an F2 string; for example 12.347
            // gives "12.35" and then 12.35. Formatting and parsing both use the current culture,
            // so the separator matches.
            message.Transaction.CashBackAmount = decimal.Parse(string.Format("{0:F2}", hostData.CashbackAmount));
            message.Transaction.TransactionAmount = decimal.Parse(string.Format("{0:F2}", hostData.TotalAmount));
            message.Transaction.ApprovalNumber = hostData.ApprovalNumber;
            message.Transaction.ClerkNumber = hostData.ClerkNumber;
            message.Transaction.ShiftId = hostData.ShiftId;
            message.Transaction.SalesTaxAmount = decimal.Parse(string.Format("{0:F2}", hostData.TaxAmount));
            message.Transaction.TipAmount = decimal.Parse(string.Format("{0:F2}", hostData.TipAmount));
            message.Transaction.ConvenienceFeeAmount = decimal.Parse(string.Format("{0:F2}", hostData.ConvenienceFeeAmount));
            // Without a reference number, the local time stamp yyyyMMddHHmmssfff is used, which is
            // always 17 digits with milliseconds last.
            message.Transaction.ReferenceNumber = string.IsNullOrEmpty(hostData.ReferenceNumber) ? DateTime.Now.ToString("yyyyMMddHHmmssfff") : hostData.ReferenceNumber;
            message.Transaction.TicketNumber = hostData.TicketNumber;
            message.Transaction.MarketCode = hostData.MarketCode;
            // Duplicate override is always off. The partial approval and duplicate check disable
            // flags map true to 1 and false to 0.
            message.Transaction.DuplicateOverrideFlag = BooleanType.False;
            message.Transaction.CommercialCardCustomerCode = hostData.CommercialCardCustomerCode;
            message.Transaction.PartialApprovedFlag = (BooleanType)(hostData.AllowPartialApprovals ? 1 : 0);
            message.Transaction.DuplicateCheckDisableFlag = (BooleanType)(hostData.DuplicateCheckDisable ? 1 : 0);
            // The currency always comes from configuration, not from hostData.
            message.Transaction.CurrencyCode = masterConfig.Transaction.CurrencyCode;
            // The caller's request id is sent as the merchant-supplied transaction id.
            message.Transaction.MerchantSuppliedTransactionID = hostData.RequestId;
        }

        public void SetHealthcare(Message message, HostData hostData)
        {
            // Nothing is added unless healthcare data exists with a non-zero total. As a result,
            // the first slot filled below always holds the total.
            if (hostData.Healthcare == null || IsNullOrZero(hostData.Healthcare.Total))
            {
                return;
            }

            if (message.ExtendedParameters == null)
            {
                message.ExtendedParameters = new ExtendedParameters();
            }

            if (message.ExtendedParameters.Healthcare == null)
            {
                message.ExtendedParameters.Healthcare = new Healthcare();
            }

            // The flag is set once, no matter how many amounts follow.
            message.ExtendedParameters.Healthcare.HealthcareFlag = BooleanType.True;

            // Amounts fill slots in order: total, clinic, dental, prescription, vision, skipping
            // zeros. Total 50, dental 20 and vision 30 give slot one total 50, slot two dental 20
            // and slot three vision 30.
            var nonZeroHealthcareValuesOnly = GetNonZeroHealthcareValuesOnly(hostData.Healthcare);

            for (var i = 0; i < nonZeroHealthcareValuesOnly.Count; i++)
            {
                var healthcareAmount = nonZeroHealthcareValuesOnly[i];

                switch (i)
                {
                    case 0:
                        PopulateFirstHealthcareAmount(message, healthcareAmount, masterConfig.Transaction.CurrencyCode);
                        break;
                    case 1:
                        PopulateSecondHealthcareAmount(message, healthcareAmount, masterConfig.Transaction.CurrencyCode);
                        break;
                    case 2:
                        PopulateThirdHealthcareAmount(message, healthcareAmount, masterConfig.Transaction.CurrencyCode);
                        break;
                    case 3:
                        PopulateFourthHealthcareAmount(message, healthcareAmount, masterConfig.Transaction.CurrencyCode);
                        break;
                    // Only four slots exist. When all five amounts are non-zero, the fifth,
                    // vision, is skipped here.
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// The list order fixes which slot each amount lands in, so reordering these checks changes
        /// the request.
        /// </summary>
        private List<KeyValuePair<HealthcareAmountType, decimal>> GetNonZeroHealthcareValuesOnly(HealthcareDto healthcare)
        {
            List<KeyValuePair<HealthcareAmountType, decimal>> listHealthcareAmounts = new List<KeyValuePair<HealthcareAmountType, decimal>>();

            if (!IsNullOrZero(healthcare.Total))
            {
                listHealthcareAmounts.Add(new KeyValuePair<HealthcareAmountType, decimal>(HealthcareAmountType.AmountTypeHealthcare, healthcare.Total.Value));
            }

            if (!IsNullOrZero(healthcare.Clinic))
            {
                listHealthcareAmounts.Add(new KeyValuePair<HealthcareAmountType, decimal>(HealthcareAmountType.AmountTypeClinic, healthcare.Clinic.Value));
            }

            if (!IsNullOrZero(healthcare.Dental))
            {
                listHealthcareAmounts.Add(new KeyValuePair<HealthcareAmountType, decimal>(HealthcareAmountType.AmountTypeDental, healthcare.Dental.Value));
            }

            if (!IsNullOrZero(healthcare.Prescription))
            {
                listHealthcareAmounts.Add(new KeyValuePair<HealthcareAmountType, decimal>(HealthcareAmountType.AmountTypePrescription, healthcare.Prescription.Value));
            }

            if (!IsNullOrZero(healthcare.Vision))
            {
                listHealthcareAmounts.Add(new KeyValuePair<HealthcareAmountType, decimal>(HealthcareAmountType.AmountTypeVision, healthcare.Vision.Value));
            }

            return listHealthcareAmounts;
        }

        private bool IsNullOrZero(decimal? value)
        {
            // Compares by value, so 0.00 counts as zero as well as null.
            return value == null || value == 0;
        }

        /// <summary>
        /// Each slot gets an unspecified account type, a positive sign and the currency's integer
        /// value written with the invariant culture. The second, third and fourth methods do the
        /// same for their slots.
        /// </summary>
        private void PopulateFirstHealthcareAmount(Message message, KeyValuePair<HealthcareAmountType, decimal> healthcareAmount, CurrencyCodeDto currencyCode)
        {
            message.ExtendedParameters.Healthcare.HealthcareFirstAccountType = HelthcareAccountType.NotSpecified;
            message.ExtendedParameters.Healthcare.HealthcareFirstAmountType = healthcareAmount.Key;
            message.ExtendedParameters.Healthcare.HealthcareFirstCurrencyCode = ((int)currencyCode).ToString(CultureInfo.InvariantCulture);
            message.ExtendedParameters.Healthcare.HealthcareFirstAmountSign = HealthcareAmountSign.AmountSignPositive;
            message.ExtendedParameters.Healthcare.HealthcareFirstAmount = healthcareAmount.Value;
        }

        private void PopulateSecondHealthcareAmount(Message message, KeyValuePair<HealthcareAmountType, decimal> healthcareAmount, CurrencyCodeDto currencyCode)
        {
            message.ExtendedParameters.Healthcare.HealthcareSecondAccountType = HelthcareAccountType.NotSpecified;
            message.ExtendedParameters.Healthcare.HealthcareSecondAmountType = healthcareAmount.Key;
            message.ExtendedParameters.Healthcare.HealthcareSecondCurrencyCode = ((int)currencyCode).ToString(CultureInfo.InvariantCulture);
            message.ExtendedParameters.Healthcare.HealthcareSecondAmountSign = HealthcareAmountSign.AmountSignPositive;
            message.ExtendedParameters.Healthcare.HealthcareSecondAmount = healthcareAmount.Value;
        }

        private void PopulateThirdHealthcareAmount(Message message, KeyValuePair<HealthcareAmountType, decimal> healthcareAmount, CurrencyCodeDto currencyCode)
        {
            message.ExtendedParameters.Healthcare.HealthcareThirdAccountType = HelthcareAccountType.NotSpecified;
            message.ExtendedParameters.Healthcare.HealthcareThirdAmountType = healthcareAmount.Key;
            message.ExtendedParameters.Healthcare.HealthcareThirdCurrencyCode = ((int)currencyCode).ToString(CultureInfo.InvariantCulture);
            message.ExtendedParameters.Healthcare.HealthcareThirdAmountSign = HealthcareAmountSign.AmountSignPositive;
            message.ExtendedParameters.Healthcare.HealthcareThirdAmount = healthcareAmount.Value;
        }

        /// <summary>
        /// Fourth and last healthcare slot, reached only when at least four non-zero amounts exist.
        /// </summary>
        private void PopulateFourthHealthcareAmount(Message message, KeyValuePair<HealthcareAmountType, decimal> healthcareAmount, CurrencyCodeDto currencyCode)
        {
            message.ExtendedParameters.Healthcare.HealthcareFourthAccountType = HelthcareAccountType.NotSpecified;
            message.ExtendedParameters.Healthcare.HealthcareFourthAmountType = healthcareAmount.Key;
            message.ExtendedParameters.Healthcare.HealthcareFourthCurrencyCode = ((int)currencyCode).ToString(CultureInfo.InvariantCulture);
            message.ExtendedParameters.Healthcare.HealthcareFourthAmountSign = HealthcareAmountSign.AmountSignPositive;
            message.ExtendedParameters.Healthcare.HealthcareFourthAmount = healthcareAmount.Value;
        }

        private void SetToken(Message message, HostData hostData)
        {
            // Acts only for token creation from a transaction id and only when hostData carries a
            // token.
            if (!(message is TokenCreateWithTransIdMessage tokenCreateWithTransIdMessage) || hostData == null || hostData.Token == null)
            {
                return;
            }

            tokenCreateWithTransIdMessage.Token = hostData.Token;
        }

        private void SetCreateToken(Message message, HostData hostData)
        {
            // Acts only for token creation from card data and only when hostData carries a token.
            if (!(message is TokenCreateMessage tokenCreateMessage) || hostData == null || hostData.Token == null)
            {
                return;
            }

            tokenCreateMessage.Token = hostData.Token;
        }

        internal void SetTerminal(Message message, HostData hostData)
        {
            // Reuses a Terminal the factory may already have created, so fields not set here
            // survive.
            if (message.Terminal == null)
            {
                message.Terminal = new Terminal();
            }

            message.Terminal.TerminalId = hostData.Credentials.TerminalId;
            message.Terminal.TerminalEMVKernelVersion = hostData.TerminalEMVKernelVersion;
            message.Terminal.TerminalModel = hostData.TerminalModel;
            // Cardholder-present and card-present codes are both derived from the card data, the
            // requested presence code and the market code.
            message.Terminal.CardholderPresentCode = TerminalSettingsHelper.GetCardHolderPresentCode(hostData.CardData, hostData.CardHolderPresentCode, hostData.MarketCode);
            message.Terminal.CardPresentCode = TerminalSettingsHelper.GetCardPresentCode(hostData.CardData, hostData.CardHolderPresentCode, hostData.MarketCode);

            if (message is CreditCardReversalMessage || message is DebitCardReversalMessage)
            {
                // A full reversal is always marked manual keyed. Partial reversals, and all other
                // messages, derive the input code from the card data, EMV fallback and the
                // card-present code set just above.
                if (message.Transaction.ReversalType == TransactionReversalType.Full)
                {
                    message.Terminal.CardInputCode = TerminalCardInputCode.ManualKeyed;
                }
                else
                {
                    message.Terminal.CardInputCode = TerminalSettingsHelper.GetCardInputCode(hostData.CardData, hostData.EmvFallback, message.Terminal.CardPresentCode);
                }
            }
            else
            {
                message.Terminal.CardInputCode = TerminalSettingsHelper.GetCardInputCode(hostData.CardData, hostData.EmvFallback, message.Terminal.CardPresentCode);
            }

            // Starts at Default. SetCard, which runs later for most message types, may change it
            // for keyed cards.
            message.Terminal.CvvPresenceCode = TerminalCvvPresenceCode.Default;
            // The lane id is written with the invariant culture, so the number has no
            // culture-specific formatting.
            message.Terminal.LaneNumber = hostData.LaneId.ToString(CultureInfo.InvariantCulture);
            message.Terminal.TerminalCapabilityCode = DetermineTerminalCapabilityCode(hostData.PinPadCapability, hostData);
            message.Terminal.TerminalEnvironmentCode = hostData.TerminalEnvironmentCode;
            message.Terminal.MotoEciCode = TerminalSettingsHelper.GetMotoEciCode(hostData.MarketCode);

            // Terminal types not listed here leave message.Terminal.TerminalType unchanged.
            switch (hostData.TerminalType)
            {
                case TriPos.Shared.Common.TerminalType.Atm:
                    message.Terminal.TerminalType = TerminalType.Atm;
                    break;
                case TriPos.Shared.Common.TerminalType.ECommerce:
                    message.Terminal.TerminalType = TerminalType.ECommerce;
                    break;
                case TriPos.Shared.Common.TerminalType.FuelPump:
                    message.Terminal.TerminalType = TerminalType.FuelPump;
                    break;
                case TriPos.Shared.Common.TerminalType.Moto:
                    message.Terminal.TerminalType = TerminalType.Moto;
                    break;
                case TriPos.Shared.Common.TerminalType.PointOfSale:
                    message.Terminal.TerminalType = TerminalType.PointOfSale;
                    break;
                case TriPos.Shared.Common.TerminalType.Unknown:
                    message.Terminal.TerminalType = TerminalType.Unknown;
                    break;
            }

            message.Terminal.TerminalSerialNumber = hostData.TerminalSerialNumber;

            // Store card credentials are sent only when the flag is set, and hostData.StoreCard
            // must then be non-null.
            if (hostData.IsStoreCardTransaction)
            {
                message.Terminal.StoreCardId = hostData.StoreCard.Id;
                message.Terminal.StoreCardPassword = hostData.StoreCard.Password;
            }
        }

        /// <summary>
        /// Payment account transactions always report key entry, and a missing capability reports
        /// no terminal. Otherwise the first supported method wins in the order below. If none is
        /// supported, the result is Unknown.
        /// </summary>
        public static TerminalCapabilityCode DetermineTerminalCapabilityCode(PinPadCapability pinPadCapability, HostData hostData)
        {
            if (hostData.IsPaymentAccountTransaction)
            {
                return TerminalCapabilityCode.KeyEntered;
            }

            if (pinPadCapability == null)
            {
                return TerminalCapabilityCode.NoTerminal;
            }

            var result = TerminalCapabilityCode.Unknown;

            // Chip checks apply only when EMV is enabled. With EMV off and a pad that supports
            // contactless chip and swipe but not contactless magstripe, the result is
            // MagstripeReader.
            if (hostData.EmvEnabled && pinPadCapability.CanDoContactlessIccCardEntry)
            {
                result = TerminalCapabilityCode.ContactlessChipReader;
            }
            else if (hostData.EmvEnabled && pinPadCapability.CanDoContactIccCardEntry)
            {
                result = TerminalCapabilityCode.ChipReader;
            }
            else if (pinPadCapability.CanDoContactlessMsdCardEntry)
            {
                result = TerminalCapabilityCode.ContactlessMagstripeReader;
            }
            else if (pinPadCapability.CanDoSwipedCardEntry)
            {
                result = TerminalCapabilityCode.MagstripeReader;
            }
            else if (pinPadCapability.CanDoKeyedCardEntry)
            {
                result = TerminalCapabilityCode.KeyEntered;
            }

            return result;
        }

        /// <summary>
        /// Puts the card data, encrypted or clear, into a new Card.
        /// </summary>
        public override EncryptedCardDataDto TransformCardData(CardData inputCardData)
        {
            var result = new EncryptedCardDataDto();

            var message = new Card();

            // Uses the same card selection as SetCard but skips ValidateCardData, so the debit
            // checks do not apply here.
            SetCardData(message, inputCardData);

            // The result is filled from the card built above through PopulateUsing.
            result.PopulateUsing(message);

            return result;
        }

        private void SetCard(Message message, HostData hostData)
        {
            if (message.Card == null)
            {
                message.Card = new Card();
            }

            // Only payment account updates send expiry here; null month or year parts become empty
            // strings and only the month is padded.
            if (message is PaymentAccountUpdateMessage)
            {
                message.Card.ExpirationMonth = hostData?.ExpirationMonth?.PadLeft(2, '0') ?? string.Empty;
                message.Card.ExpirationYear = hostData?.ExpirationYear ?? string.Empty;
            }

            // Resets the CVV code before validation, which may change it for keyed cards.
            // message.Terminal must exist, so this runs only after SetTerminal.
            message.Terminal.CvvPresenceCode = TerminalCvvPresenceCode.Default;

            // Validation runs first, so a debit rule violation throws before any card field is
            // written.
            ValidateCardData(message, hostData?.CardData);

            SetCardData(message.Card, hostData?.CardData);
        }

        private void ValidateCardData(Message message, CardData cardData)
        {
            // Chip cards, encrypted or clear, skip all checks.
            if (cardData is EncryptedContactIccCardData || cardData is ContactIccCardData)
            {
                return;
            }

            // Debit is decided from the message's type name.
            var isDebit = IsTransactionDebit(message);

            if (cardData is EncryptedSwipedCardData || cardData is SwipedCardData)
            {
                // Swiped debit requires track 2, while swiped credit is accepted with either
                // track.
                if (isDebit)
                {
                    CheckForMissingTrack2(cardData);
                }

                return;
            }

            if (cardData is EncryptedKeyedCardData || cardData is KeyedCardData)
            {
                // Not Allowed
                if (isDebit)
                {
                    // Keyed entry is rejected outright for debit messages.
                    throw new InvalidDataException("Debit not allowed for keyed entry.");
                }

                // For keyed credit cards the reason for a missing security code decides the
                // terminal's CVV presence code.
                if (cardData is EncryptedKeyedCardData)
                {
                    SetTerminalCvvPresenceCode(message.Terminal, ((EncryptedKeyedCardData)cardData).SecurityCodeNotPresentReason);
                }
                else
                {
                    SetTerminalCvvPresenceCode(message.Terminal, ((KeyedCardData)cardData).SecurityCodeNotPresentReason);
                }
            }
        }

        private static bool IsTransactionDebit(Message message)
        {
            // Checks only the type name prefix, so DebitCardSaleMessage counts as debit and
            // CreditCardSaleMessage does not.
            return message.GetType().Name.StartsWith("Debit");
        }

        private void CheckForMissingTrack2(CardData cardData)
        {
            // Encrypted and clear swipes are checked against their own track 2 field. Any other
            // card type passes unchecked.
            if (cardData is EncryptedSwipedCardData encryptedSwipedCardData)
            {
                if (string.IsNullOrEmpty(encryptedSwipedCardData.EncryptedTrack2))
                {
                    throw new InvalidDataException("Only track 2 allowed for debit.");
                }
            }
            else
            {
                if (cardData is SwipedCardData swipedCardData && string.IsNullOrEmpty(swipedCardData.Track2))
                {
                    throw new InvalidDataException("Only track 2 allowed for debit.");
                }
            }
        }

        /// <summary>
        /// Encrypted card data is tried first, then clear chip, swiped and keyed data, for every
        /// payment type. The keyed step is the fallback and it returns true even when the data is
        /// not keyed.
        /// </summary>
        public bool SetCardData(Card card, CardData cardData)
        {
            // Null card data fails every type test and leaves the card unchanged, yet the method
            // still returns true.
            if (SetEncryptedContactIccCardData(card, cardData)
                || SetEncryptedSwipedCardData(card, cardData)
                || SetEncryptedKeyedCardData(card, cardData))
            {
                return true;
            }

            if (SetContactIccCardData(card, cardData)
                || SetSwipedCardData(card, cardData))
            {
                return true;
            }

            SetKeyedCardData(card, cardData);
            return true;
        }

        /// <summary>
        /// Encrypted chip data sends the EMV tags from the card data in TLV form alongside the
        /// encrypted block, its format and its key serial number.
        /// </summary>
        private bool SetEncryptedContactIccCardData(Card card, CardData cardData)
        {
            if (!(cardData is EncryptedContactIccCardData inCardData))
            {
                return false;
            }

            SetTransactionEmvData(card, inCardData.Tags);
            SetEmvEncryptedFormat(card, inCardData.Encryption);
            card.EncryptedEmvData = inCardData.EncryptedData;
            card.EmvDataKeySerialNumber = inCardData.EncryptedDataKsn;
            return true;
        }

        private bool SetContactIccCardData(Card card, CardData cardData)
        {
            if (!(cardData is ContactIccCardData inCardData))
            {
                return false;
            }

            // A supplied track 2 equivalent wins. Otherwise the chip's track 2 tag is converted,
            // and when neither exists Track2Data is left unset.
            if (!string.IsNullOrWhiteSpace(inCardData.Track2Equivalent))
            {
                card.Track2Data = inCardData.Track2Equivalent;
            }
            else if (inCardData.Tags.ContainsKey(EmvTag.Track2EquivalentData))
            {
                card.Track2Data = ContactIccCardData.ConvertIccTrack2EquivalentData(inCardData.Tags[EmvTag.Track2EquivalentData]);
            }

            // The EMV tags are added whichever track 2 source was used.
            SetTransactionEmvData(card, inCardData.Tags);
            return true;
        }

        private bool SetEncryptedSwipedCardData(Card card, CardData cardData)
        {
            if (!(cardData is EncryptedSwipedCardData inCardData))
            {
                return false;
            }

            // Track 2 takes priority over track 1, and the key serial number is taken from
            // whichever track was used.
            if (!string.IsNullOrEmpty(inCardData.EncryptedTrack2))
            {
                // MagnePrint and masked TLV encryption put the track in MagneprintData; other
                // encryptions use EncryptedTrack2Data.
                if (inCardData.Encryption == CardDataEncryption.MaskedTlvEncrypted
                    || inCardData.Encryption == CardDataEncryption.TdesDukptMagnePrint)
                {
                    card.MagneprintData = inCardData.EncryptedTrack2;
                }
                else
                {
                    card.EncryptedTrack2Data = inCardData.EncryptedTrack2;
                }

                card.CardDataKeySerialNumber = inCardData.EncryptedTrack2Ksn;
            }
            else if (!string.IsNullOrEmpty(inCardData.EncryptedTrack1))
            {
                // Track 1 is used only when track 2 is empty, with the same MagnePrint and masked
                // TLV rule.
                if (inCardData.Encryption == CardDataEncryption.MaskedTlvEncrypted
                    || inCardData.Encryption == CardDataEncryption.TdesDukptMagnePrint)
                {
                    card.MagneprintData = inCardData.EncryptedTrack1;
                }
                else
                {
                    card.EncryptedTrack1Data = inCardData.EncryptedTrack1;
                }

                card.CardDataKeySerialNumber = inCardData.EncryptedTrack1Ksn;
            }

            // The encrypted format is set even when both tracks are empty.
            SetCardEncryptedFormat(card, inCardData.Encryption);
            return true;
        }

        private bool SetSwipedCardData(Card card, CardData cardData)
        {
            if (!(cardData is SwipedCardData inCardData))
            {
                return false;
            }

            // Track 2 is preferred. Track 1 is sent only when track 2 is empty, and never both.
            if (!string.IsNullOrEmpty(inCardData.Track2))
            {
                card.Track2Data = inCardData.Track2;
            }
            else if (!string.IsNullOrEmpty(inCardData.Track1))
            {
                card.Track1Data = inCardData.Track1;
            }

            return true;
        }

        private bool SetEncryptedKeyedCardData(Card card, CardData cardData)
        {
            if (!(cardData is EncryptedKeyedCardData inCardData))
            {
                return false;
            }

            // Encrypted keyed data sends the encrypted block with its key serial number and
            // format, plus the expiry and security code below.
            card.EncryptedCardData = inCardData.EncryptedData;
            card.CardDataKeySerialNumber = inCardData.EncryptedDataKsn;
            SetCardEncryptedFormat(card, inCardData.Encryption);

            // The expiry is read as YYMM, so "2512" gives month "12" and year "25". A non-empty
            // value shorter than four characters makes Substring throw.
            if (!string.IsNullOrEmpty(inCardData.ExpirationDate))
            {
                card.ExpirationMonth = inCardData.ExpirationDate.Substring(2, 2);
                card.ExpirationYear = inCardData.ExpirationDate.Substring(0, 2);
            }     

            card.Cvv = inCardData.SecurityCode;
            return true;
        }

        private void SetKeyedCardData(Card card, CardData cardData)
        {
            if (!(cardData is KeyedCardData inCardData))
            {
                return;
            }

            // Clear keyed data sends the account number, the YYMM expiry split the same way, and
            // the security code.
            card.CardNumber = inCardData.AccountNumber;

            if (!string.IsNullOrEmpty(inCardData.ExpirationDate))
            {
                card.ExpirationMonth = inCardData.ExpirationDate.Substring(2, 2);
                card.ExpirationYear = inCardData.ExpirationDate.Substring(0, 2);
            }

            card.Cvv = inCardData.SecurityCode;
        }

        private void SetTerminalCvvPresenceCode(Terminal terminal, SecurityCodeNotPresentReason securityCodeNotPresentReason)
        {
            // Each stated reason maps to the matching CVV code. Any other value falls back to
            // Default.
            switch (securityCodeNotPresentReason)
            {
                case SecurityCodeNotPresentReason.Illegible:
                    terminal.CvvPresenceCode = TerminalCvvPresenceCode.Illegible;
                    break;
                case SecurityCodeNotPresentReason.NotProvided:
                    terminal.CvvPresenceCode = TerminalCvvPresenceCode.NotProvided;
                    break;
                case SecurityCodeNotPresentReason.Provided:
                    terminal.CvvPresenceCode = TerminalCvvPresenceCode.Provided;
                    break;
                default:
                    terminal.CvvPresenceCode = TerminalCvvPresenceCode.Default;
                    break;
            }
        }

        private void SetCardEncryptedFormat(Card card, CardDataEncryption encryption)
        {
            // Unlisted encryption types return without touching EncryptedFormat, so any earlier
            // value stays.
            switch (encryption)
            {
                case CardDataEncryption.Tdes:
                    card.EncryptedFormat = CardEncryptedFormat.Format4;
                    break;
                case CardDataEncryption.TdesDukpt:
                    card.EncryptedFormat = CardEncryptedFormat.Default;
                    break;
                case CardDataEncryption.TdesDukptKeyed:
                    card.EncryptedFormat = CardEncryptedFormat.Format5;
                    break;
                case CardDataEncryption.TdesDukptMagnePrint:
                    card.EncryptedFormat = CardEncryptedFormat.Format7;
                    break;
                case CardDataEncryption.MaskedTlvEncrypted:
                    card.EncryptedFormat = CardEncryptedFormat.Format9;
                    break;
                default:
                    return;
            }
        }

        private void SetEmvEncryptedFormat(Card card, EmvDataEncryption encryption)
        {
            // Unlisted EMV encryption types leave EncryptedEmvFormat unchanged.
            switch (encryption)
            {
                case EmvDataEncryption.Tdes:
                    card.EncryptedEmvFormat = EncryptedEmvFormat.Format1;
                    break;
                case EmvDataEncryption.TdesPkcs7:
                    card.EncryptedEmvFormat = EncryptedEmvFormat.Format2;
                    break;
                case EmvDataEncryption.TdesPkcs7Hmac:
                    card.EncryptedEmvFormat = EncryptedEmvFormat.Format3;
                    break;
                default:
                    return;
            }
        }

        private void SetTransactionEmvData(Card card, TlvCollection tags)
        {
            // Null tags leave EmvData unset rather than sending an empty payload.
            if (tags == null)
            {
                return;
            }

            using (var tagStream = new MemoryStream())
            {
                // The output follows the order of RequiredEmvTags. Tags the card data has but the
                // list omits are never sent.
                foreach (var tag in RequiredEmvTags)
                {
                    if (tags.ContainsKey(tag))
                    {
                        var tlvBytes = TlvUtility.GetTlvBytes(tag, tags[tag]);
                        tagStream.Write(tlvBytes, 0, tlvBytes.Length);
                    }
                    else
                    {
                        // A missing required tag is only logged with its hex number; the remaining
                        // tags are still sent.
                        Log.Info($"Express required tag {tag} (0x{(int)tag:X2}) missing");
                    }
                }

                // The concatenated TLV entries are sent as one Base64 string.
                card.EmvData = Convert.ToBase64String(tagStream.ToArray());
            }
        }

        private void SetAddress(Message message, HostData hostData)
        {
            // A missing message or missing address leaves everything unchanged.
            if (message == null || hostData.Address == null)
            {
                return;
            }

            if (message.Address == null)
            {
                message.Address = new Address();
            }

            message.Address.BillingAddress1 = hostData.Address.BillingAddress1;
            message.Address.BillingAddress2 = hostData.Address.BillingAddress2;
            message.Address.BillingCity = hostData.Address.BillingCity;
            message.Address.BillingEmail = hostData.Address.BillingEmail;
            message.Address.BillingName = hostData.Address.BillingName;
            message.Address.BillingPhone = hostData.Address.BillingPhone;
            message.Address.BillingState = hostData.Address.BillingState;
            // Postal codes go into the Zipcode fields for both billing and shipping.
            message.Address.BillingZipcode = hostData.Address.BillingPostalCode;
            message.Address.ShippingAddress1 = hostData.Address.ShippingAddress1;
            message.Address.ShippingAddress2 = hostData.Address.ShippingAddress2;
            message.Address.ShippingCity = hostData.Address.ShippingCity;
            message.Address.ShippingEmail = hostData.Address.ShippingEmail;
            message.Address.ShippingName = hostData.Address.ShippingName;
            message.Address.ShippingPhone = hostData.Address.ShippingPhone;
            message.Address.ShippingState = hostData.Address.ShippingState;
            message.Address.ShippingZipcode = hostData.Address.ShippingPostalCode;
        }

        private void SetAvs(Message message, HostData hostData)
        {
            // An Address is created even when hostData has none. Only billing line one and postal
            // code are copied.
            if (message != null)
            {
                if (message.Address == null)
                {
                    message.Address = new Address();
                }

                if (hostData.Address != null)
                {
                    message.Address.BillingAddress1 = hostData.Address.BillingAddress1;
                    message.Address.BillingZipcode = hostData.Address.BillingPostalCode;
                }
            }
        }

        private void SetPaymentAccount(Message message, HostData hostData)
        {
            // Replaces any existing account section. The type is always credit card, and
            // hostData.PaymentAccount must be non-null.
            message.PaymentAccount = new PaymentAccount
            {
                PaymentAccountType = PaymentAccountType.CreditCard,
                PaymentAccountReferenceNumber = hostData.PaymentAccount.PaymentAccountReferenceNumber,
                PaymentAccountId = hostData.PaymentAccount.PaymentAccountId
            };
        }

        private void SetPaymentAccountExtendedParameters(Message message, HostData hostData)
        {
            if (message.ExtendedParameters == null)
            {
                message.ExtendedParameters = new ExtendedParameters();
            }

            // Same identifiers as SetPaymentAccount but stored under ExtendedParameters, replacing
            // any earlier value there.
            message.ExtendedParameters.PaymentAccount = new PaymentAccount
            {
                PaymentAccountType = PaymentAccountType.CreditCard,
                PaymentAccountReferenceNumber = hostData.PaymentAccount.PaymentAccountReferenceNumber,
                PaymentAccountId = hostData.PaymentAccount.PaymentAccountId
            };
        }

        private void SetPin(Message message, HostData hostData)
        {
            // A clear chip card with no captured PIN gets no PIN fields.
            if (hostData.CardData is ContactIccCardData && hostData.PinData == null)
            {
                return;
            }

            if (message.Card == null)
            {
                message.Card = new Card();
            }

            // The PIN block and key serial number come straight from hostData.PinData, which must
            // be set for debit sales and returns.
            message.Card.PinBlock = hostData.PinData.PinBlock;
            message.Card.KeySerialNumber = hostData.PinData.KeySerialNumber;
        }

        public override async Task<TokenSaleResponseDto> ProcessTokenSaleAsync(TokenSaleRequestDto request)
        {
            Log.Enter(request);

            TokenSaleResponseDto response;

            // Token sale processor, same enter, process, dispose and exit pattern.
            using (var hostProcessor = new TokenSaleHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<TokenAuthorizationResponseDto> ProcessTokenAuthorizationAsync(TokenAuthorizationRequestDto request)
        {
            Log.Enter(request);

            TokenAuthorizationResponseDto response;

            // Token authorization, handled by its own processor in the same way.
            using (var hostProcessor = new TokenAuthorizationHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }

        public override async Task<TokenRefundResponseDto> ProcessTokenRefundAsync(TokenRefundRequestDto request)
        {
            Log.Enter(request);

            TokenRefundResponseDto response;

            // Token refund, handled by its own processor in the same way.
            using (var hostProcessor = new TokenRefundHostTransactionProcessor(this, request, new TriPOSMapper()))
            {
                response = await hostProcessor.ProcessTransactionAsync();
            }

            Log.Exit(request);

            return response;
        }
    }
}
