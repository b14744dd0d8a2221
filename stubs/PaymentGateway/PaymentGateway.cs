// PaymentGatewayStub: a small stand-in of the payment gateway that the Express host (017 TriPos.Hosts,
// Express.SendRequestAsync) posts its XML to; the processor's gateway cannot be had here. It is no processor:
// every answer is made up locally from the request.
//
// Command line:  mono PaymentGatewayStub.exe [prefix]      (default prefix http://127.0.0.1:8089/; Enter stops it,
//                without console input it runs until ended)
// Point the service at it: app.config appSettings HostUrl = the prefix, triPOS.config <application><testMode>APPCONFIG.
// Tests start it in-process: new PaymentGateway().Start(prefix) ... Stop().
//
// POST <Method xmlns="ns">...</Method>  ->  200 <MethodResponse xmlns="ns"><Response>...</Response></MethodResponse>,
// no XML declaration, computed from the request:
//   ExpressResponseCode 0, ExpressResponseMessage "Approved" ("ONLINE" for HealthCheck), ExpressTransactionDate/Time/Timezone now;
//   Transaction: a new TransactionID and ApprovalNumber, ApprovedAmount = TransactionAmount, ReferenceNumber sent back;
//   Card: CardNumberMasked and CardLogo from the CardNumber, Track2Data or Track1Data sent, expiration sent back;
//   PaymentAccount...: PaymentAccountID (the one sent or a new one); TokenCreate...: a new TokenID;
//   GiftCard...: BalanceAmount = TransactionAmount (0.00 for GiftCardClose or without an amount), BalanceCurrencyCode sent back;
//   EnhancedBINQuery: EnhancedBIN Status Found, a credit card (CreditCard Y, DebitCard N);
//   TransactionQuery: Response/Items with one approved Item for the Parameters' TransactionID (or a new one).
// The request's TransactionAmount picks other answers (reversals are always approved):
//   9000.00 + n (whole amount)        -> ExpressResponseCode n  (9020.00 decline 20, 9101.00 invalid data 101, 10001.00 -> 1001)
//   9000.00 or more with cents         -> a body that is not XML
// GET / HEAD -> 200 (the connectivity check).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PaymentGatewayStub
{
    public class PaymentGateway
    {
        private HttpListener listener;
        private int lastId;

        /// <summary>Bodies of the requests received, oldest first.</summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8089/";
            var gateway = new PaymentGateway();
            gateway.Start(prefix);
            Console.WriteLine("Payment gateway stand-in listening on " + prefix + " (Enter stops it)");
            if (Console.ReadLine() == null)
            {
                // No console input (started in the background): run until the process is ended.
                Thread.Sleep(Timeout.Infinite);
            }

            gateway.Stop();
        }

        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start(listener);
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        private void Listen(object state)
        {
            var httpListener = (HttpListener)state;
            while (httpListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = httpListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    var body = string.Empty;
                    if (context.Request.HttpMethod == "POST")
                    {
                        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        {
                            body = reader.ReadToEnd();
                        }

                        Requests.Enqueue(body);
                        body = Answer(body);
                        context.Response.ContentType = "text/xml; charset=utf-8";
                    }

                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = 200;
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    Console.WriteLine(ex);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        /// <summary>Builds the reply to one request (see the top of this file).</summary>
        public string Answer(string requestXml)
        {
            var request = XElement.Parse(requestXml);
            var ns = request.Name.Namespace;
            var method = request.Name.LocalName;
            Func<string, string, string> get = (parent, name) => (string)request.Element(ns + parent)?.Element(ns + name);

            decimal amount;
            var hasAmount = decimal.TryParse(get("Transaction", "TransactionAmount"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
            var code = 0;
            if (hasAmount && amount >= 9000m && !method.EndsWith("Reversal"))
            {
                if (amount != decimal.Truncate(amount))
                {
                    return "this is not XML";
                }

                code = (int)(amount - 9000m);
            }

            var now = DateTime.Now;
            var offset = TimeZoneInfo.Local.GetUtcOffset(now);
            var id = Interlocked.Increment(ref lastId);
            var response = new XElement(ns + "Response",
                new XElement(ns + "ExpressResponseCode", code),
                new XElement(ns + "ExpressResponseMessage", method == "HealthCheck" ? "ONLINE" : Message(code)),
                new XElement(ns + "HostResponseCode", code == 0 ? "00" : code.ToString(CultureInfo.InvariantCulture)),
                new XElement(ns + "ExpressTransactionDate", now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)),
                new XElement(ns + "ExpressTransactionTime", now.ToString("HHmmss", CultureInfo.InvariantCulture)),
                new XElement(ns + "ExpressTransactionTimezone", string.Format(CultureInfo.InvariantCulture, "UTC{0}{1:00}:{2:00}:00",
                    offset < TimeSpan.Zero ? "-" : "+", Math.Abs(offset.Hours), Math.Abs(offset.Minutes))),
                new XElement(ns + "Transaction",
                    new XElement(ns + "TransactionID", now.ToString("MMddHHmm", CultureInfo.InvariantCulture) + id.ToString("0000", CultureInfo.InvariantCulture)),
                    code == 0 ? new XElement(ns + "ApprovalNumber", (100000 + id % 900000).ToString(CultureInfo.InvariantCulture)) : null,
                    code == 0 && hasAmount ? new XElement(ns + "ApprovedAmount", amount.ToString(CultureInfo.InvariantCulture)) : null,
                    get("Transaction", "ReferenceNumber") != null ? new XElement(ns + "ReferenceNumber", get("Transaction", "ReferenceNumber")) : null,
                    code == 0 && method.StartsWith("GiftCard") ? new XElement(ns + "BalanceAmount", method == "GiftCardClose" || !hasAmount ? "0.00" : amount.ToString(CultureInfo.InvariantCulture)) : null,
                    code == 0 && method.StartsWith("GiftCard") ? new XElement(ns + "BalanceCurrencyCode", get("Transaction", "CurrencyCode")) : null,
                    new XElement(ns + "ProcessorName", "NULL_PROCESSOR_TEST")));

            var pan = get("Card", "CardNumber")
                ?? get("Card", "Track2Data")?.TrimStart(';').Split('=').First()
                ?? get("Card", "Track1Data")?.TrimStart('%', 'B').Split('^').First();
            if (!string.IsNullOrEmpty(pan) && pan.Length >= 4)
            {
                response.Add(new XElement(ns + "Card",
                    new XElement(ns + "CardLogo", Logo(pan)),
                    new XElement(ns + "CardNumberMasked", "xxxx-xxxx-xxxx-" + pan.Substring(pan.Length - 4)),
                    get("Card", "ExpirationMonth") != null ? new XElement(ns + "ExpirationMonth", get("Card", "ExpirationMonth")) : null,
                    get("Card", "ExpirationYear") != null ? new XElement(ns + "ExpirationYear", get("Card", "ExpirationYear")) : null));
            }

            if (method.StartsWith("PaymentAccount"))
            {
                response.Add(new XElement(ns + "PaymentAccount",
                    new XElement(ns + "PaymentAccountID", get("PaymentAccount", "PaymentAccountID") ?? Guid.NewGuid().ToString().ToUpperInvariant()),
                    new XElement(ns + "PaymentAccountReferenceNumber", get("PaymentAccount", "PaymentAccountReferenceNumber"))));
            }

            if (method.StartsWith("TokenCreate"))
            {
                response.Add(new XElement(ns + "Token",
                    new XElement(ns + "TokenID", Guid.NewGuid().ToString("N").ToUpperInvariant()),
                    new XElement(ns + "TokenProvider", get("Token", "TokenProvider") ?? "0")));
            }

            if (method == "EnhancedBINQuery")
            {
                response.Add(new XElement(ns + "EnhancedBIN",
                    new XElement(ns + "Status", "Found"),
                    new XElement(ns + "CreditCard", "Y"),
                    new XElement(ns + "DebitCard", "N")));
            }

            if (method == "TransactionQuery")
            {
                // One reporting item: the transaction the query names (or a new id), approved.
                response.Add(new XElement(ns + "Items", new XElement(ns + "Item",
                    new XElement(ns + "TransactionID", get("Parameters", "TransactionID") ?? id.ToString(CultureInfo.InvariantCulture)),
                    get("Parameters", "ReferenceNumber") != null ? new XElement(ns + "ReferenceNumber", get("Parameters", "ReferenceNumber")) : null,
                    new XElement(ns + "ExpressResponseCode", 0),
                    new XElement(ns + "ExpressResponseMessage", Message(0)),
                    new XElement(ns + "TransactionStatus", "Approved"),
                    new XElement(ns + "TransactionStatusCode", 1))));
            }

            return new XElement(ns + (method + "Response"), response).ToString(SaveOptions.DisableFormatting);
        }

        private static string Message(int code)
        {
            switch (code)
            {
                case 0: return "Approved";
                case 5: return "Partial Approved";
                case 20: return "Declined";
                case 21: return "Expired Card";
                case 22: return "Duplicate AP";
                case 23: return "Duplicate";
                case 101: return "Invalid data";
                case 1001: return "Communication error";
                case 1002: return "Host error";
                default: return "Code " + code.ToString(CultureInfo.InvariantCulture);
            }
        }

        private static string Logo(string pan)
        {
            if (pan.StartsWith("4")) return "Visa";
            if (pan.StartsWith("5") || pan.StartsWith("2")) return "Mastercard";
            if (pan.StartsWith("34") || pan.StartsWith("37")) return "Amex";
            if (pan.StartsWith("6")) return "Discover";
            return "Unknown";
        }
    }
}
