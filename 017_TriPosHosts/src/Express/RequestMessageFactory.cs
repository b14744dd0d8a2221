/*
 * Builds the outgoing Express request message for a transaction. SetRequestMessage looks up the
 * HostData's TransactionType in a table of handler delegates and invokes the matching handler. The
 * handler picks a concrete message class from the PaymentType, and sometimes from whether a
 * TransactionId is present, then builds it from the credentials and application and assigns it to
 * express.RequestMessage. Unsupported combinations throw InvalidDataException, and a
 * TransactionType with no table entry throws TriPosException. The caller gets back the same
 * Express instance it passed in, now carrying the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Authentication;
using AutoMapper;
using TriPos.Hosts.Express.Messages;
using TriPos.Hosts.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Holds no state besides the handler table. Each handler only changes the RequestMessage of
    /// the Express object passed to it, and for reversal-style messages that message's Transaction,
    /// so one factory can serve any number of Express objects.
    /// </summary>
    public class RequestMessageFactory
    {
        /// <summary>
        /// Several transaction types share one handler. The pipeline aliases such as CreditSale,
        /// CardSale and Return reuse the same handlers as their plain names. Reversal,
        /// PartialReversal and SystemReversal all go to SetReversalRequestMessage, which tells them
        /// apart again by TransactionType. Unknown and CardRead are mapped to handlers that throw.
        /// </summary>
        public RequestMessageFactory()
        {
            // The collection initializer calls Dictionary.Add for each entry, so listing a
            // TransactionType twice throws ArgumentException as soon as the factory is
            // constructed, not at dispatch time.
            SupportedRequestMessageActions = new Dictionary<TransactionType, Action<Express, HostData, Credentials, Application>>
                {   
                    {TransactionType.HealthCheck, SetHealthCheckRequestMessage},
                    {TransactionType.Authorization, SetAuthorizationRequestMessage},
                    {TransactionType.Capture, SetCaptureRequestMessage},
                    {TransactionType.IncrementalAuthorization, SetIncrementalAuthorizationMessage},
                    {TransactionType.Sale, SetSaleRequestMessage},
                    {TransactionType.ForcePost, SetForcePostRequestMessage},
                    {TransactionType.Refund, SetRefundRequestMessage},
                    {TransactionType.SaleAdjustment, SetSaleAdjustmentRequestMessage},
                    {TransactionType.RefundAdjustment, SetRefundAdjustmentRequestMessage},
                    {TransactionType.Reversal, SetReversalRequestMessage},
                    {TransactionType.PartialReversal, SetReversalRequestMessage},
                    {TransactionType.SystemReversal, SetReversalRequestMessage},
                    {TransactionType.PaymentAccountCreate, SetPaymentAccountCreateRequestMessage},
                    {TransactionType.TokenCreateWithTransId, SetTokenCreateWithTransIdMessage},
                    {TransactionType.TokenCreate, SetTokenCreateMessage},
                    {TransactionType.UpdateToken, SetUpdateTokenRequestMessage},
                    {TransactionType.DeleteToken, SetDeleteTokenRequestMessage},
                    {TransactionType.BinQuery, SetBinQueryRequestMessage},
                    {TransactionType.Activate, SetActivateRequestMessage},
                    {TransactionType.BalanceInquiry, SetBalanceInquiry},
                    {TransactionType.BalanceTransfer, SetBalanceTransferRequestMessage},
                    {TransactionType.Close, SetCloseRequestMessage},
                    {TransactionType.AuthorizationCompletion, SetAuthorizationCompletionRequestMessage},
                    {TransactionType.Reload, SetReloadRequestMessage},
                    {TransactionType.Report, SetReportRequestMessage},
                    {TransactionType.Unload, SetUnloadRequestMessage},
                    {TransactionType.Void, SetVoidRequestMessage},
                    {TransactionType.Unknown,UnKnownRequestMessage },
                    {TransactionType.TransactionUpdate, SetTransactionUpdateMessage},
                    {TransactionType.CardRead,CardReadRequestMessage },
                    {TransactionType.TransactionQuery, SetTransactionQueryMessage},
                    {TransactionType.EbtVoucher, SetEbtVoucherRequestMessage},
                    // The names the pipelines send for the same messages.
                    {TransactionType.CreditSale, SetSaleRequestMessage},
                    {TransactionType.CardSale, SetSaleRequestMessage},
                    {TransactionType.CardForce, SetForcePostRequestMessage},
                    {TransactionType.Return, SetRefundRequestMessage},
                    {TransactionType.BalanceQuery, SetBalanceInquiry},
                    {TransactionType.GiftCardActivate, SetActivateRequestMessage},
                    {TransactionType.GiftCardReload, SetReloadRequestMessage},
                    {TransactionType.GiftCardUnload, SetUnloadRequestMessage},
                    {TransactionType.GiftCardClose, SetCloseRequestMessage},
                    {TransactionType.GiftCardBalanceTransfer, SetBalanceTransferRequestMessage}


                };
        }
        /// <summary>
        /// Replaces the built-in table with a caller-supplied one, for example a test double or a
        /// reduced set of handlers. Any TransactionType missing from it makes SetRequestMessage
        /// throw TriPosException.
        /// </summary>
        public RequestMessageFactory(IDictionary<TransactionType, Action<Express, HostData, Credentials, Application>> supportedRequestMessageActions)
        {

            supportedRequestMessageActions.ThrowIfArgIsNull();

            // Only the reference is stored, so later changes the caller makes to its dictionary
            // change which handlers this factory dispatches to.
            SupportedRequestMessageActions = supportedRequestMessageActions;
        }

        /// <summary>
        /// Public and settable, so swapping or mutating the table changes dispatch for every later
        /// SetRequestMessage call on this instance.
        /// </summary>
        public IDictionary<TransactionType, Action<Express, HostData, Credentials, Application>> SupportedRequestMessageActions { get; set; }

        /// <summary>
        /// Credit yields a credit-card authorization and Gift yields a gift-card authorization.
        /// Every other payment type throws. Unlike most handlers here, it does not guard its
        /// arguments before logging.
        /// </summary>
        public void SetAuthorizationRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            // Every handler brackets its work with Log.Enter and Log.Exit. When a handler throws,
            // the Exit call is skipped.
            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    express.RequestMessage = new CreditCardAuthorizationMessage(credentials, application);
                    break;
                case PaymentType.Gift:
                    express.RequestMessage = new GiftCardAuthorizationMessage(credentials, application);
                    break;
                default:
                    // With TransactionType Authorization and PaymentType Debit, the message reads
                    // "Authorization is not supported for Debit".
                    throw new InvalidDataException(string.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            Log.Exit(hostData);
        }
        /// <summary>
        /// Accepts Credit only. A null or empty TransactionId gives the same force message that
        /// SetForcePostRequestMessage builds. A present TransactionId gives an authorization
        /// completion, which is how credit completions are produced, since
        /// SetAuthorizationCompletionRequestMessage rejects Credit.
        /// </summary>
        public void SetCaptureRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            if (hostData.PaymentType != PaymentType.Credit)
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            // IsNullOrEmpty treats "" like null, so a TransactionId of "" selects the force
            // message, and a TransactionId of "123" selects the completion.
            if (string.IsNullOrEmpty(hostData.TransactionId))
            {
                express.RequestMessage = new CreditCardForceMessage(credentials, application);
            }
            else
            {
                express.RequestMessage = new CreditCardAuthorizationCompletionMessage(credentials, application);
            }
            Log.Exit(hostData);
        }
        /// <summary>
        /// Accepts Credit only and also requires a non-empty TransactionId. The payment type is
        /// checked first, so a Gift request with no TransactionId fails with the generic "not
        /// supported" message, not the transaction-ID message.
        /// </summary>
        public void SetIncrementalAuthorizationMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            if (hostData.PaymentType != PaymentType.Credit)
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            if (!string.IsNullOrEmpty(hostData.TransactionId))
            {
                express.RequestMessage = new CreditCardIncrementalAuthorizationMessage(credentials, application);
            }
            else
            {
                throw new InvalidDataException("Transaction ID cannot be null for incremental authorization.");
            }
            Log.Exit(hostData);
        }

        /// <summary>
        /// Three outcomes. Credit with a null Token builds the create message. Any other payment
        /// type with a null Token throws. Any payment type with a non-null Token sets nothing and
        /// returns normally, leaving express.RequestMessage as it was before the call.
        /// </summary>
        public void SetPaymentAccountCreateRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            // Token is compared to null, not to empty, so an empty-string Token counts as present
            // and takes the no-op path.
            if (hostData.PaymentType == PaymentType.Credit && hostData.Token == null)
            {
                express.RequestMessage = new PaymentAccountCreateMessage(credentials, application);
            }
            else if (hostData.Token == null)
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            Log.Exit(hostData);
        }
        /// <summary>
        /// Credit only. Compare SetTokenCreateMessage, which builds its message for any payment
        /// type.
        /// </summary>
        public void SetTokenCreateWithTransIdMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            if (hostData.PaymentType == PaymentType.Credit)
            {
                express.RequestMessage = new TokenCreateWithTransIdMessage(credentials, application);
            }
            else
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            Log.Exit(hostData);
        }
        /// <summary>
        /// Credit only. This builds the same CreditCardForceMessage that a Capture without
        /// TransactionId produces.
        /// </summary>
        public void SetForcePostRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            if (hostData.PaymentType != PaymentType.Credit)
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            express.RequestMessage = new CreditCardForceMessage(credentials, application);
            Log.Exit(hostData);
        }
        /// <summary>
        /// The only handler that accepts Ebt. Every other payment type, Credit included, throws.
        /// </summary>
        public void SetEbtVoucherRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            if (hostData.PaymentType != PaymentType.Ebt)
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            express.RequestMessage = new EbtVoucherMessage(credentials, application);
            Log.Exit(hostData);
        }
        /// <summary>
        /// Gift only. The Credit case throws with the same text as the default branch.
        /// </summary>
        public void SetAuthorizationCompletionRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    throw new InvalidDataException(string.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
                case PaymentType.Gift:
                    express.RequestMessage = new GiftCardAuthorizationCompletionMessage(credentials, application);
                    break;
                default:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            Log.Exit(hostData);
        }
        /// <summary>
        /// Gift only. GiftCardActivate is routed here by the constructor as well.
        /// </summary>
        public void SetActivateRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
                case PaymentType.Gift:
                    express.RequestMessage = new GiftCardActivateMessage(credentials, application);
                    break;
                default:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            Log.Exit(hostData);
        }

        /// <summary>
        /// Gift only. Like SetAuthorizationRequestMessage, it skips the argument guards the other
        /// handlers run before logging. BalanceQuery is routed here too.
        /// </summary>
        public void SetBalanceInquiry(Express express, HostData hostData, Credentials credentials, Application application)
        {
            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    throw new InvalidDataException(string.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
                case PaymentType.Gift:
                    express.RequestMessage = new GiftCardBalanceInquiryMessage(credentials, application);
                    break;
                default:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));

            }
            Log.Exit(hostData);

        }
        /// <summary>
        /// Gift only. GiftCardBalanceTransfer is routed here as well.
        /// </summary>
        public void SetBalanceTransferRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {

                case PaymentType.Credit:
                    throw new InvalidDataException(string.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
                case PaymentType.Gift:
                    express.RequestMessage = new GiftCardBalanceTransferMessage(credentials, application);
                    break;
                default:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            Log.Exit(hostData);

        }
        /// <summary>
        /// Gift only. GiftCardClose is routed here as well.
        /// </summary>
        public void SetCloseRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    throw new InvalidDataException(string.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
                case PaymentType.Gift:
                    express.RequestMessage = new GiftCardCloseMessage(credentials, application);
                    break;
                default:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));

            }
            Log.Exit(hostData);
        }
        /// <summary>
        /// Gift only. GiftCardReload is routed here as well.
        /// </summary>
        public void SetReloadRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
                case PaymentType.Gift:
                    express.RequestMessage = new GiftCardReloadMessage(credentials, application);
                    break;


                default:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));

            }
            Log.Exit(hostData);
        }
        /// <summary>
        /// Gift only. Every other payment type, including Credit, throws.
        /// </summary>
        public void SetReportRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));

                case PaymentType.Gift:

                    express.RequestMessage = new GiftCardReportMessage(credentials, application);
                    break;
                default:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));

            }
            Log.Exit(hostData);
        }
        /// <summary>
        /// Gift only. GiftCardUnload is routed here as well.
        /// </summary>
        public void SetUnloadRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));

                case PaymentType.Gift:

                    express.RequestMessage = new GiftCardUnloadMessage(credentials, application);
                    break;
                default:
                    throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));

            }
            Log.Exit(hostData);
        }

        /// <summary>
        /// Accepts any payment type. Only express is guarded, because hostData is used only for
        /// logging here.
        /// </summary>
        public void SetHealthCheckRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();

            Log.Enter(hostData);
            express.RequestMessage = new HealthCheckMessage(credentials, application);
            Log.Exit(hostData);
        }
        /// <summary>
        /// Credit only. It builds a credit-card reversal message with ReversalType Full, so the
        /// result is identical to SetSaleAdjustmentRequestMessage.
        /// </summary>
        public void SetRefundAdjustmentRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            if (hostData.PaymentType != PaymentType.Credit)
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            express.RequestMessage = new CreditCardReversalMessage(credentials, application)
            {
                Transaction = new Transaction()
                {
                    ReversalType = TransactionReversalType.Full,
                }
            };
            Log.Exit(hostData);
        }
        /// <summary>
        /// Builds the update message for any payment type, with no check on PaymentType or
        /// TransactionId.
        /// </summary>
        public void SetTransactionUpdateMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            express.RequestMessage = new TransactionUpdateMessage(credentials, application);
            Log.Exit(hostData);
        }
        /// <summary>
        /// A reporting query; the filters the host data carries go in its Parameters.
        /// </summary>
        public void SetTransactionQueryMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            // The filter values are copied from hostData as they are. Null or unset filters are
            // passed through unchanged, and this method neither validates the date range nor
            // requires any filter.
            express.RequestMessage = new TransactionQueryMessage(credentials, application)
            {
                Parameters = new Parameters
                {
                    TransactionId = hostData.TransactionId,
                    ReferenceNumber = hostData.ReferenceNumber,
                    ApprovalNumber = hostData.ApprovalNumber,
                    ShiftId = hostData.ShiftId,
                    TransactionDateTimeBegin = hostData.TransactionDateTimeBegin,
                    TransactionDateTimeEnd = hostData.TransactionDateTimeEnd
                }
            };
            Log.Exit(hostData);
        }
        /// <summary>
        /// Checks Debit first, then Gift, then treats every other payment type as credit. Debit
        /// always gets a return message. Gift and the credit branch both choose by TransactionId:
        /// no ID gives a credit message, and an ID gives a return message.
        /// </summary>
        public void SetRefundRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);

            if (hostData.PaymentType == PaymentType.Debit)
            {
                express.RequestMessage = new DebitCardReturnMessage(credentials, application);
            }
            else if (hostData.PaymentType == PaymentType.Gift)
            {
                if (string.IsNullOrEmpty(hostData.TransactionId))
                {
                    express.RequestMessage = new GiftCardCreditMessage(credentials, application);
                }
                else
                {
                    express.RequestMessage = new GiftCardReturnMessage(credentials, application);
                }
            }
            else if (string.IsNullOrEmpty(hostData.TransactionId))
            {
                express.RequestMessage = new CreditCardCreditMessage(credentials, application);
            }
            else
            {
                express.RequestMessage = new CreditCardReturnMessage(credentials, application);
            }
            Log.Exit(hostData);
        }

        /// <summary>
        /// Entry point for building a message. It looks the TransactionType up in
        /// SupportedRequestMessageActions and runs the handler it finds, passing all four arguments
        /// through. Exceptions from the handler propagate unchanged, and in that case neither
        /// Log.Exit nor the return runs.
        /// </summary>
        public Express SetRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            // Checking for the key first replaces the KeyNotFoundException the indexer would throw
            // with a TriPosException that names the transaction type.
            if (!SupportedRequestMessageActions.ContainsKey(hostData.TransactionType))
            {
                throw new TriPosException(String.Format("No action was found for the transactionType:{0}", hostData.TransactionType));
            }
            SupportedRequestMessageActions[hostData.TransactionType].Invoke(express, hostData, credentials, application);
            Log.Exit(hostData);
            // Returns the same instance it received, now carrying the message, so callers can
            // chain on the result.
            return express;
        }

        /// <summary>
        /// Works in two stages. PaymentType picks the message class (credit, debit or gift;
        /// anything else throws). TransactionType then picks the ReversalType: SystemReversal gives
        /// System, Reversal gives Full and PartialReversal gives Partial.
        /// </summary>
        public void SetReversalRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            switch (hostData.PaymentType)
            {
                case PaymentType.Credit:
                    express.RequestMessage = new CreditCardReversalMessage(credentials, application);
                    break;
                case PaymentType.Debit:
                    express.RequestMessage = new DebitCardReversalMessage(credentials, application);
                    break;
                case PaymentType.Gift:
                    express.RequestMessage = new GiftCardReversalMessage(credentials, application);
                    break;
                default:
                    throw new InvalidDataException(String.Format("Payment type {0} is not supported for a reversal request", hostData.PaymentType));
            }

            // The default table routes only those three transaction types here, so the throw below
            // is reached only through a direct call or a custom table.
            TransactionReversalType reversalType;
            switch (hostData.TransactionType)
            {
                case TransactionType.SystemReversal:
                    reversalType = TransactionReversalType.System;
                    break;
                case TransactionType.Reversal:
                    reversalType = TransactionReversalType.Full;
                    break;
                case TransactionType.PartialReversal:
                    reversalType = TransactionReversalType.Partial;
                    break;
                default:
                    // RequestMessage was already assigned before this switch, so a throw here
                    // leaves express holding the new message without a Transaction.
                    throw new InvalidDataException(String.Format("Transaction type {0} is no supported for a reversal request", hostData.TransactionType));
            }
            // A new Transaction carrying just the ReversalType is assigned to the freshly built
            // message, replacing whatever Transaction the message had.
            express.RequestMessage.Transaction = new Transaction
                {
                    ReversalType = reversalType
                };
            Log.Exit(hostData);
        }
        /// <summary>
        /// Credit only. Like SetRefundAdjustmentRequestMessage, it builds a credit-card reversal
        /// marked Full.
        /// </summary>
        public void SetSaleAdjustmentRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            if (hostData.PaymentType != PaymentType.Credit)
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }
            express.RequestMessage = new CreditCardReversalMessage(credentials, application)
            {
                Transaction = new Transaction()
                {
                    ReversalType = TransactionReversalType.Full,
                }
            };
            Log.Exit(hostData);
        }

        /// <summary>
        /// There is no throwing path. Debit and Gift get their own sale messages, and every other
        /// payment type, including Ebt, falls to a credit-card sale. CreditSale and CardSale are
        /// routed here too.
        /// </summary>
        public void SetSaleRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);

            if (hostData.PaymentType == PaymentType.Debit)
            {
                express.RequestMessage = new DebitCardSaleMessage(credentials, application);
            }
            else if (hostData.PaymentType == PaymentType.Gift)
            {
                express.RequestMessage = new GiftCardSaleMessage(credentials, application);
            }
            else
            {
                express.RequestMessage = new CreditCardSaleMessage(credentials, application);
            }

            Log.Exit(hostData);
        }

        /// <summary>
        /// Builds a credit-card void whatever the PaymentType, so debit or gift voids produce the
        /// same message class.
        /// </summary>
        public void SetVoidRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);

            express.RequestMessage = new CreditCardVoidMessage(credentials, application);

            Log.Exit(hostData);
        }


        /// <summary>
        /// Credit only. It builds a payment-account update message.
        /// </summary>
        public void SetUpdateTokenRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);

            if (hostData.PaymentType == PaymentType.Credit)
            {
                express.RequestMessage = new PaymentAccountUpdateMessage(credentials, application);
            }
            else
            {
                throw new InvalidDataException(String.Format("{0} is not supported for {1}", hostData.TransactionType, hostData.PaymentType));
            }

            Log.Exit(hostData);
        }
        /// <summary>
        /// Builds the account delete message for any payment type, unlike the credit-only update
        /// handler.
        /// </summary>
        public void SetDeleteTokenRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            express.RequestMessage = new PaymentAccountDeleteMessage(credentials, application);
            Log.Exit(hostData);
        }

        /// <summary>
        /// Guards only express, because hostData is used only for logging here. It builds the
        /// message for any payment type.
        /// </summary>
        public void SetBinQueryRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();

            Log.Enter(hostData);
            express.RequestMessage = new EnhancedBinQueryMessage(credentials, application);
            Log.Exit(hostData);
        }
         /// <summary>
         /// Builds the token message for any payment type, with no TransactionId requirement,
         /// unlike SetTokenCreateWithTransIdMessage.
         /// </summary>
         public void SetTokenCreateMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            express.ThrowIfArgIsNull();
            hostData.ThrowIfArgIsNull();

            Log.Enter(hostData);
            express.RequestMessage = new TokenCreateMessage(credentials, application);
            Log.Exit(hostData);
        }

        #region Not Supported

        /// <summary>
        /// Mapped to TransactionType.Unknown in the default table, so that type fails with this
        /// specific message instead of the generic "No action was found" error. Private, and
        /// reachable only through the delegate in the table.
        /// </summary>
        private void UnKnownRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            throw new TriPosException("TransactionType.Unkown: without a known transaction type we can not create a valid RequestMessage");
        }
        /// <summary>
        /// Mapped to TransactionType.CardRead in the default table. It always throws, so a card
        /// read can never yield a request message from the built-in table.
        /// </summary>
        private void CardReadRequestMessage(Express express, HostData hostData, Credentials credentials, Application application)
        {
            throw new TriPosException("TransactionType.CardRead: triPOS does not send card read transactions to Express.");
        }
        #endregion
    }


}
