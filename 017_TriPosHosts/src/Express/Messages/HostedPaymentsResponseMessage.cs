/*
 * Builds a Response from the query string of a hosted payments return URL rather than from an XML
 * body. The public constructor creates the Response, tagged with this type and the given test-mode
 * value, and stops with an error code if the URL or its query is missing. Otherwise it presets an
 * error result and walks the name=value pairs, filling Response fields. The nested
 * TransactionSetup, Transaction, Card and PaymentAccount objects are created only when a key that
 * needs them appears. Later pairs overwrite earlier ones, so the order of keys in the query
 * decides the final code and message.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Express.Messages
{
    /// <summary>
    /// Unlike the other message types, this root element names no XML namespace, and the base
    /// constructor is called without the namespace string.
    /// </summary>
    [XmlRoot(ElementName = "HostedPaymentsResponse")]
    public class HostedPaymentsResponseMessage : Message
    {
        /// <summary>
        /// This constructor leaves Response unset, and only code inside this class can call it;
        /// instances built elsewhere come through the URL constructor.
        /// </summary>
        private HostedPaymentsResponseMessage() { }

        public HostedPaymentsResponseMessage(Uri hostedPaymentsReturnUrl, TestModeDto testCertification)
        {
            Response = new Response
            {
                Type = GetType(),
                TestCertification = testCertification
            };

            // A null URL ends construction with HostedPaymentsError and no parsed fields.
            if (hostedPaymentsReturnUrl == null)
            {
                Response.ExpressResponseCode = ResponseCode.HostedPaymentsError;
                Response.ExpressResponseMessage = "Hosted Payments return URL is null";
                return;
            }

            // Uri.Query is empty when the URL has no query, and it includes the leading '?' when
            // one exists; returning here keeps Substring(1) below from running on an empty string.
            if (string.IsNullOrEmpty(hostedPaymentsReturnUrl.Query))
            {
                Response.ExpressResponseCode = ResponseCode.HostedPaymentsError;
                Response.ExpressResponseMessage = "Hosted Payments return URL query is null";
                return;
            }

            // This default survives when no pair sets a code or message: a query of "?foo=bar"
            // ends as HostedPaymentsError with "Unknown error".
            Response.ExpressResponseCode = ResponseCode.HostedPaymentsError;
            Response.ExpressResponseMessage = "Unknown error";

            // Substring(1) drops the '?', so "?TransactionId=42&ApprovalNumber=A1" yields
            // "TransactionId=42" and "ApprovalNumber=A1". Values are used exactly as they appear
            // in the query, with no percent-decoding here.
            string[] responseFields = hostedPaymentsReturnUrl.Query.Substring(1).Split(new[] {'&'});
            foreach (string field in responseFields)
            {
                // Only parameters[1] is read, so "a=b=c" keeps "b" as its value. A matched key
                // with no '=' has no parameters[1], and the resulting IndexOutOfRangeException
                // leaves the constructor. Keys that match no branch below are ignored.
                string[] parameters = field.Split('=');
                // Keys match case-insensitively, so "hostedpaymentstatus=Cancelled" is handled the
                // same way.
                if (String.Compare(parameters[0], "HostedPaymentStatus", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // Only a Cancelled status changes the result; any other status keeps the
                    // current code. The message is set to the raw value, so "cancelled" stays
                    // lower case.
                    if (String.Compare(parameters[1], "Cancelled", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        Response.ExpressResponseCode = ResponseCode.HostedPaymentsCancelled;
                        Response.ExpressResponseMessage = parameters[1];
                    }
                    continue;
                }

                if (String.Compare(parameters[0], "TransactionSetupID", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // The setup id is copied into both TransactionSetup and Transaction, and
                    // whichever is still null is created.
                    if(Response.TransactionSetup == null)
                        Response.TransactionSetup = new TransactionSetup();
                    Response.TransactionSetup.TransactionSetupId = parameters[1];

                    if (Response.Transaction == null)
                        Response.Transaction = new Transaction();
                    Response.Transaction.TransactionSetupId = parameters[1];


                    continue;
                }

                if (String.Compare(parameters[0], "TransactionId", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.Transaction == null)
                        Response.Transaction = new Transaction();
                    Response.Transaction.TransactionId = parameters[1];

                    continue;
                }

                if (String.Compare(parameters[0], "ExpressResponseCode", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    try
                    {
                        // The number is cast straight to ResponseCode, and C# accepts values with
                        // no named member. Text that is not an integer, such as "abc" or "",
                        // becomes HostedPaymentsError. A later ExpressResponseCode pair overrides
                        // an earlier Cancelled status.
                        Response.ExpressResponseCode = (ResponseCode)Int32.Parse(parameters[1]);
                    }
                    catch
                    {
                        Response.ExpressResponseCode = ResponseCode.HostedPaymentsError;
                    }
                    continue;
                }

                if (String.Compare(parameters[0], "ExpressResponseMessage", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    Response.ExpressResponseMessage = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "AVSResponseCode", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if(Response.Card == null)
                        Response.Card = new Card();
                    Response.Card.AvsResponseCode = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "CVVResponseCode", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.Card == null)
                        Response.Card = new Card();
                    Response.Card.CvvResponseCode = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "ApprovalNumber", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.Transaction == null)
                        Response.Transaction = new Transaction();
                    Response.Transaction.ApprovalNumber = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "LastFour", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.Card == null)
                        Response.Card = new Card();
                    // Only the last four digits arrive, so twelve asterisks pad the number: "1234"
                    // becomes "************1234".
                    Response.Card.CardNumber = "************" + parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "ValidationCode", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.TransactionSetup == null)
                        Response.TransactionSetup = new TransactionSetup();
                    Response.TransactionSetup.ValidationCode = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "CardLogo", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.Card == null)
                        Response.Card = new Card();
                    Response.Card.CardLogo = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "ApprovedAmount", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.Transaction == null)
                        Response.Transaction = new Transaction();
                    try
                    {
                        // Decimal.Parse uses the invariant culture, so the decimal separator it
                        // accepts does not depend on the machine's settings.
                        Response.Transaction.ApprovedAmount = Decimal.Parse(parameters[1], CultureInfo.InvariantCulture);
                    }
                    catch 
                    {
                        // -1 marks an amount that failed to parse, such as "abc" or an empty
                        // value.
                        Response.Transaction.ApprovedAmount = -1;
                    }
                    continue;
                }

                if (String.Compare(parameters[0], "ServicesId", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // ServicesId is stored on Response itself and needs no nested object.
                    Response.ServicesId = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "PaymentAccountId", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.PaymentAccount == null)
                        Response.PaymentAccount = new PaymentAccount();
                    Response.PaymentAccount.PaymentAccountId = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "CommercialCardResponseCode", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.Transaction == null)
                        Response.Transaction = new Transaction();
                    Response.Transaction.CommercialCardResponseCode = parameters[1];
                    continue;
                }

                if (String.Compare(parameters[0], "TipAmount", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (Response.Transaction == null)
                        Response.Transaction = new Transaction();
                    try
                    {
                        // The tip amount is parsed with the same culture-independent rule as
                        // ApprovedAmount.
                        Response.Transaction.TipAmount = Decimal.Parse(parameters[1], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        // As with ApprovedAmount, -1 marks an unparsable value.
                        Response.Transaction.TipAmount = -1;
                    }
                    continue;
                }
            }
        }
    }
}
