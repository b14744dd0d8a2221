// PaymentGatewayStub: a small stand-in of the payment gateway that the Express host (017 TriPos.Hosts,
// Express.SendRequestAsync) posts its XML to; the processor's gateway cannot be had here. It is no processor:
// every answer is made up locally from the request and the requests answered before (kept in memory while it runs).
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
//   PaymentAccount... approved: PaymentAccountID (the one sent or a new one); TokenCreate... approved: a new TokenID;
//   GiftCard...: the card's balance, kept by card number (or by the encrypted data sent for it): Activate, Reload and
//     BalanceTransfer (onto the card sent) add TransactionAmount, Unload takes it off (declined, code 20, beyond the
//     balance), Close empties it; BalanceAmount is the balance after, BalanceCurrencyCode sent back;
//   EnhancedBINQuery: EnhancedBIN Found, with the CreditCard / DebitCard / GiftCard / PrepaidCard flags of the first row of
//     Bins whose leading digits the card number starts with (the last row: any other card, also one sent encrypted);
//   TransactionQuery: Response/Items, one Item for each transaction answered before (all but queries and health checks)
//     that matches every filter the Parameters send (TransactionID, ReferenceNumber, ApprovalNumber, ShiftID, ...:
//     equal; TransactionDateTimeBegin / End: the time it was answered); none found: an empty Items.
// A card transaction (a CreditCard / DebitCard / GiftCard message, TokenCreate, PaymentAccountCreate or EnhancedBINQuery
// that names no earlier TransactionID and is no reversal) that carries no card data (Card: CardNumber, Track or encrypted
// track data, EncryptedCardData, MagneprintData, EMV data), Token/TokenID or PaymentAccountID is refused:
// ExpressResponseCode 101 "Card data required". Any other method is answered as above (approved).
// The request's TransactionAmount picks other answers (reversals are always approved):
//   9000.00 + n (whole amount)        -> ExpressResponseCode n  (9020.00 decline 20, 9101.00 invalid data 101, 10001.00 -> 1001;
//                                        9005.00 partial approval 5: ApprovedAmount 9000.00)
//   9000.00 or more with cents         -> a body that is not XML
// GET / HEAD -> 200 (the connectivity check).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
        // The Card elements that carry card data (a card transaction without any, a token or a payment account is refused).
        private static readonly string[] CardData =
        {
            "CardNumber", "Track1Data", "Track2Data", "Track3Data", "EncryptedTrack1Data", "EncryptedTrack2Data",
            "EncryptedCardData", "MagneprintData", "EMVData", "EncryptedEMVData",
        };

        // BIN ranges of the BIN query: leading digits, CreditCard, DebitCard, GiftCard (and PrepaidCard); the first row the card
        // number starts with answers, the last one any other card.
        private static readonly string[][] Bins =
        {
            new[] { "400005", "N", "Y", "N" },
            new[] { "5858", "N", "N", "Y" },
            new[] { "6035", "N", "N", "Y" },
            new[] { string.Empty, "Y", "N", "N" },
        };

        private readonly Dictionary<string, decimal> balances = new Dictionary<string, decimal>();
        private readonly ConcurrentQueue<Tuple<DateTime, XElement, XElement>> answered = new ConcurrentQueue<Tuple<DateTime, XElement, XElement>>();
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

            var pan = get("Card", "CardNumber")
                ?? get("Card", "Track2Data")?.TrimStart(';').Split('=').First()
                ?? get("Card", "Track1Data")?.TrimStart('%', 'B').Split('^').First();
            var cardData = CardData.Select(name => get("Card", name)).FirstOrDefault(value => !string.IsNullOrEmpty(value));
            // A card transaction without card data, a token or a payment account is refused; the gift card's balance changes
            // with the transactions on it (see the top of this file).
            var refused = (method.Contains("Card") || method == "TokenCreate" || method == "PaymentAccountCreate" || method == "EnhancedBINQuery")
                && string.IsNullOrEmpty(get("Transaction", "TransactionID")) && !method.EndsWith("Reversal")
                && cardData == null && get("Token", "TokenID") == null && get("PaymentAccount", "PaymentAccountID") == null
                && (string)request.Element(ns + "ExtendedParameters")?.Element(ns + "PaymentAccount")?.Element(ns + "PaymentAccountID") == null;
            if (refused)
            {
                code = 101;
            }

            var balance = 0m;
            var giftCard = pan ?? cardData;
            if (code == 0 && method.StartsWith("GiftCard") && giftCard != null)
            {
                lock (balances)
                {
                    balances.TryGetValue(giftCard, out balance);
                    var change = method == "GiftCardActivate" || method == "GiftCardReload" || method == "GiftCardBalanceTransfer" ? amount
                        : method == "GiftCardUnload" ? -amount : method == "GiftCardClose" ? -balance : 0m;
                    if (balance + change < 0m)
                    {
                        code = 20;
                    }
                    else
                    {
                        balances[giftCard] = balance += change;
                    }
                }
            }

            var now = DateTime.Now;
            var offset = TimeZoneInfo.Local.GetUtcOffset(now);
            var id = Interlocked.Increment(ref lastId);
            var approved = code == 0 || code == 5;
            var response = new XElement(ns + "Response",
                new XElement(ns + "ExpressResponseCode", code),
                new XElement(ns + "ExpressResponseMessage", method == "HealthCheck" ? "ONLINE" : refused ? "Card data required" : Message(code)),
                new XElement(ns + "HostResponseCode", code == 0 ? "00" : code.ToString(CultureInfo.InvariantCulture)),
                new XElement(ns + "ExpressTransactionDate", now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)),
                new XElement(ns + "ExpressTransactionTime", now.ToString("HHmmss", CultureInfo.InvariantCulture)),
                new XElement(ns + "ExpressTransactionTimezone", string.Format(CultureInfo.InvariantCulture, "UTC{0}{1:00}:{2:00}:00",
                    offset < TimeSpan.Zero ? "-" : "+", Math.Abs(offset.Hours), Math.Abs(offset.Minutes))),
                new XElement(ns + "Transaction",
                    new XElement(ns + "TransactionID", now.ToString("MMddHHmm", CultureInfo.InvariantCulture) + id.ToString("0000", CultureInfo.InvariantCulture)),
                    approved ? new XElement(ns + "ApprovalNumber", (100000 + id % 900000).ToString(CultureInfo.InvariantCulture)) : null,
                    approved && hasAmount ? new XElement(ns + "ApprovedAmount", (code == 5 ? 9000.00m : amount).ToString(CultureInfo.InvariantCulture)) : null,
                    get("Transaction", "ReferenceNumber") != null ? new XElement(ns + "ReferenceNumber", get("Transaction", "ReferenceNumber")) : null,
                    code == 0 && method.StartsWith("GiftCard") ? new XElement(ns + "BalanceAmount", balance.ToString("0.00", CultureInfo.InvariantCulture)) : null,
                    code == 0 && method.StartsWith("GiftCard") ? new XElement(ns + "BalanceCurrencyCode", get("Transaction", "CurrencyCode")) : null,
                    new XElement(ns + "ProcessorName", "NULL_PROCESSOR_TEST")));

            if (!string.IsNullOrEmpty(pan) && pan.Length >= 4)
            {
                response.Add(new XElement(ns + "Card",
                    new XElement(ns + "CardLogo", Logo(pan)),
                    new XElement(ns + "CardNumberMasked", "xxxx-xxxx-xxxx-" + pan.Substring(pan.Length - 4)),
                    get("Card", "ExpirationMonth") != null ? new XElement(ns + "ExpirationMonth", get("Card", "ExpirationMonth")) : null,
                    get("Card", "ExpirationYear") != null ? new XElement(ns + "ExpirationYear", get("Card", "ExpirationYear")) : null));
            }

            if (code == 0 && method.StartsWith("PaymentAccount"))
            {
                response.Add(new XElement(ns + "PaymentAccount",
                    new XElement(ns + "PaymentAccountID", get("PaymentAccount", "PaymentAccountID") ?? Guid.NewGuid().ToString().ToUpperInvariant()),
                    new XElement(ns + "PaymentAccountReferenceNumber", get("PaymentAccount", "PaymentAccountReferenceNumber"))));
            }

            if (code == 0 && method.StartsWith("TokenCreate"))
            {
                response.Add(new XElement(ns + "Token",
                    new XElement(ns + "TokenID", Guid.NewGuid().ToString("N").ToUpperInvariant()),
                    new XElement(ns + "TokenProvider", get("Token", "TokenProvider") ?? "0")));
            }

            if (method == "EnhancedBINQuery" && code == 0)
            {
                var bin = Bins.First(row => (pan ?? string.Empty).StartsWith(row[0]));
                response.Add(new XElement(ns + "EnhancedBIN",
                    new XElement(ns + "Status", "Found"),
                    new XElement(ns + "CreditCard", bin[1]),
                    new XElement(ns + "DebitCard", bin[2]),
                    new XElement(ns + "GiftCard", bin[3]),
                    new XElement(ns + "PrepaidCard", bin[3])));
            }

            if (method == "TransactionQuery")
            {
                var filters = request.Element(ns + "Parameters")?.Elements().Where(filter => filter.Value != string.Empty).ToList() ?? new List<XElement>();
                response.Add(new XElement(ns + "Items", answered.Where(item => filters.All(filter => Matches(item, filter)))
                    .Select(item => new XElement(ns + "Item", item.Item3.Elements().Select(field => new XElement(ns + field.Name.LocalName, field.Value))))));
            }
            else if (method != "HealthCheck" && !method.Contains("Query"))
            {
                var transaction = response.Element(ns + "Transaction");
                answered.Enqueue(Tuple.Create(now, request, new XElement(ns + "Item",
                    transaction.Element(ns + "TransactionID"),
                    transaction.Element(ns + "ApprovalNumber"),
                    transaction.Element(ns + "ApprovedAmount"),
                    transaction.Element(ns + "ReferenceNumber"),
                    hasAmount ? new XElement(ns + "TransactionAmount", amount.ToString(CultureInfo.InvariantCulture)) : null,
                    response.Element(ns + "Card")?.Element(ns + "CardLogo"),
                    response.Element(ns + "Card")?.Element(ns + "CardNumberMasked"),
                    response.Element(ns + "ExpressResponseCode"),
                    response.Element(ns + "ExpressResponseMessage"),
                    response.Element(ns + "ExpressTransactionDate"),
                    response.Element(ns + "ExpressTransactionTime"),
                    new XElement(ns + "TransactionStatus", approved ? "Approved" : "Declined"),
                    new XElement(ns + "TransactionStatusCode", approved ? 1 : 2),
                    new XElement(ns + "TransactionType", method))));
            }

            return new XElement(ns + (method + "Response"), response).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Whether a transaction answered before passes one filter of a TransactionQuery's Parameters.</summary>
        private static bool Matches(Tuple<DateTime, XElement, XElement> answered, XElement filter)
        {
            var name = filter.Name.LocalName;
            if (name == "TransactionDateTimeBegin" || name == "TransactionDateTimeEnd")
            {
                DateTime limit;
                return DateTime.TryParse(filter.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out limit)
                    && (name.EndsWith("Begin") ? answered.Item1 >= limit : answered.Item1 <= limit);
            }

            // The answer's Item holds the id, approval number and reference number; the request's Transaction the rest (ShiftID, ...).
            // The query comes in a namespace of its own, so the names are compared without theirs.
            return filter.Value == answered.Item3.Elements().Concat(answered.Item2.Elements(answered.Item2.Name.Namespace + "Transaction").Elements())
                .FirstOrDefault(field => field.Name.LocalName == name)?.Value;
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
