/*
 * Defines the link object that API responses serialize as href, method and rel, along with a
 * catalogue of endpoint descriptors. Each nested static class holds constant route pieces built up
 * from ApiRoot and ApiV1.Route into a Path, and usually an Href, plus text such as Summary, Notes
 * and backend method names. Most of them also build one shared template Link when the class is
 * initialised. The public Create overloads copy such a template, fill its brace placeholders or
 * append a query string, and, when given a request, turn the relative href into an absolute URI
 * using forwarding headers or the request's own URI. Every constructor is private, so instances
 * come only from the nested templates and the Create overloads.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using ServiceStack.Web;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Web;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Serialized under the contract name link. With a DataContract type, only the three DataMember
    /// properties are written, as href, method and rel.
    /// </summary>
    [DataContract(Name = "link")]  
    public class ApiLink
    {
        /// <summary>
        /// Prefix joined in front of Path to form the Href constants. For example, Sale.Path is
        /// /v1/sale and Sale.Href is /api/v1/sale.
        /// </summary>
        public const string ApiRoot = "/api";

        /// <summary>
        /// Private and parameterless, so code outside this class cannot create an empty link. It
        /// leaves Href, Method and Relation null.
        /// </summary>
        private ApiLink()
        {
        }

        /// <summary>
        /// Used only by the nested classes to build their template links. The href is stored
        /// exactly as given, for example the relative /api/v1/sale, and the verb is stored as text.
        /// </summary>
        private ApiLink(string href, string relation, HttpMethod method)
        {
            Href = href;
            Relation = relation;
            // HttpMethod.Method returns the verb the instance was constructed with, so new
            // HttpMethod("POST") stores POST. The HttpMethod constructor throws on a null or empty
            // verb; each Verbs constant here is a non-empty word.
            Method = method.Method;
        }

        /// <summary>
        /// Every Create overload goes through this constructor to make a per-response copy of a
        /// template. The method arrives as the template's stored verb string, so no HttpMethod is
        /// built here.
        /// </summary>
        private ApiLink(string href, string relation, string method, IRequest request)
        {
            Href = href;

            // An href that already starts with http (which includes https) is kept as an absolute
            // address. With a null request the href also stays relative, for example
            // /api/v1/status/lane/1, and only Method and Relation are set.
            if (!href.StartsWith("http") && request != null)
            {
                // X-Original-Host is preferred over Host whenever the header is present at all. If
                // it is present but blank, host is blank and the fallback below is taken, even
                // when Host itself has a value.
                var host = request.Headers["X-Original-Host"] != null ? request.Headers["X-Original-Host"] : request.Headers["Host"];
                // The scheme is taken only from X-Forwarded-Proto. The scheme of the incoming
                // request is used only through request.AbsoluteUri in the fallback.
                var protocol = request.Headers["X-Forwarded-Proto"];

                var requestBase = (String.IsNullOrWhiteSpace(host) || String.IsNullOrWhiteSpace(protocol)) ? request.AbsoluteUri : protocol + "://" + host;

                Href = new Uri(new Uri(requestBase), href).ToString();
            }
            Method = method;
            Relation = relation;

        }

        /// <summary>
        /// A target (a URI)
        /// </summary>
        [DataMember(Name = "href")]
        [Description("A target (a URI)"), Parameters(Max = "2048", DefaultParam = "")]
        public string Href { get; set; }
        /// <summary>
        /// The HTTP method to access the HREF target
        /// </summary>
        [DataMember(Name = "method")]
        [Description("The HTTP method to access the HREF target"), Parameters(Max = "10", DefaultParam = "")]
        public string Method { get; set; }
        /// <summary>
        /// The relation aka. 'rel' (the name of the link)
        /// </summary>
        [DataMember(Name = "rel")]
        [Description("The relation aka. 'rel' (the name of the link)"), Parameters(Max = "2048", DefaultParam = "")]
        public string Relation { get; set; }

        /// <summary>
        /// Copies a template without touching its placeholders, so text such as {laneId} stays in
        /// the href. A fresh instance is returned because Href, Method and Relation have public
        /// setters; handing out the shared static Link itself would let one response change it for
        /// every later one.
        /// </summary>
        public static ApiLink Create(ApiLink endpoint, IRequest request)
        {
            return new ApiLink(endpoint.Href, endpoint.Relation, endpoint.Method, request);
        }

        /// <summary>
        /// Fills the template's first brace placeholder with parameter1 and replaces any later ones
        /// with an empty string (see GetFormattedHref). For example, StatusLane.Link with 1 gives
        /// /api/v1/status/lane/1 before the request base is applied.
        /// </summary>
        public static ApiLink Create(ApiLink endpoint, string parameter1, IRequest request)
        {
            return new ApiLink(GetFormattedHref(endpoint, parameter1), endpoint.Relation, endpoint.Method, request);
        }

        /// <summary>
        /// Fills the first placeholder with parameter1 and every later one with parameter2. For
        /// example, Return.Link with abc and credit gives /api/v1/return/abc/credit.
        /// </summary>
        public static ApiLink Create(ApiLink endpoint, string parameter1, string parameter2, IRequest request)
        {
            return new ApiLink(GetFormattedHref(endpoint, parameter1, parameter2), endpoint.Relation, endpoint.Method, request);
        }

        /// <summary>
        /// Turns the payment type into path text by lowercasing the enum value's ToString result,
        /// so a member named Credit becomes credit. It then delegates to the two-parameter
        /// overload, which suits templates such as Return and Reversal whose second slot is
        /// {paymentType}.
        /// </summary>
        public static ApiLink Create(ApiLink endpoint, string parameter1, PaymentType paymentType, IRequest request)
        {
            return Create(endpoint, parameter1, paymentType.ToString().ToLower(), request);
        }

        /// <summary>
        /// Adds a query string to the template href instead of filling placeholders, so any braces
        /// in the template are left as they are. The result then gets the same request-base
        /// handling as the other overloads.
        /// </summary>
        public static ApiLink Create(ApiLink endpoint, QueryParamBag queryParamBag, IRequest request)
        {
            return new ApiLink(GetFormattedHrefWithQueryParameters(endpoint, queryParamBag), endpoint.Relation, endpoint.Method, request);
        }

        /// <summary>
        /// Replaces placeholders in order of appearance. The pattern needs an opening brace, at
        /// least one character that is not a closing brace, and a closing brace, so {transactionId}
        /// matches but {} does not. parameter2 defaults to empty, so a one-parameter call turns
        /// /api/v1/return/{transactionId}/{paymentType} into /api/v1/return/abc/. A template with
        /// no braces comes back unchanged.
        /// </summary>
        private static string GetFormattedHref(ApiLink endpoint, string parameter1, string parameter2 = "")
        {
            // Counter captured by the match evaluator. It is a local of each call, so calls
            // running at the same time on the shared templates never see each other's count.
            var matchNum = 0;
            return Regex.Replace(endpoint.Href, "{[^}]+}", m =>
            {
                // Post-increment means the first match compares 0 and gets parameter1, and every
                // later match gets parameter2. A template with three placeholders would therefore
                // receive parameter2 in both the second and third slots.
                return matchNum++ == 0 ? parameter1 : parameter2;
            });
        }

        /// <summary>
        /// Produces the template href, a question mark, and then whatever the bag writes, all in
        /// one builder.
        /// </summary>
        private static string GetFormattedHrefWithQueryParameters(ApiLink endpoint, QueryParamBag queryParamBag)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Runs first so that the href and the question mark come before the bag's output in
            // the builder.
            AppendQueryStringIndicator(endpoint, stringBuilder);
            // The builder the bag returns replaces the local reference, so the final string is
            // read from whichever builder the bag hands back.
            stringBuilder = queryParamBag.AppendToStringForHref(stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Appends the raw Href followed by a question mark, for example /api/v1/transactionQuery?.
        /// Nothing is escaped or checked here.
        /// </summary>
        private static void AppendQueryStringIndicator(ApiLink endpoint, StringBuilder sb)
        {
            sb.Append($"{endpoint.Href}?");
        }

        /// <summary>
        /// Version root: Route and Path are both /v1 and Href is /api/v1. Nearly every other Path
        /// below starts with ApiV1.Route. Across these classes the const strings are joined at
        /// compile time, while Link is a static readonly instance built once when its class is
        /// first initialised.
        /// </summary>
        public static class ApiV1
        {
            public const string Route = "/v1";
            public const string Path = "/v1";
            public const string Href = ApiRoot + Route;
            public const string Relation = "apiV1";
            public const string Summary = "Returns an array of links for accessing version 1.0 of the triPOS API";
            public const string Verbs = "GET";
            public const string Notes = null;

            /// <summary>
            /// Template shared by every response that links to this endpoint. Create copies it
            /// rather than changing it, so each response starts from the same href, rel and verb.
            /// </summary>
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Sits beside the version root rather than under it.
        /// </summary>
        public static class Versions
        {
            public const string Route = "/versions";
            /// <summary>
            /// Path is just the route, with no /v1 prefix, so Href is /api/versions.
            /// </summary>
            public const string Path = Route;
            public const string Href = ApiRoot + Route;
            public const string Relation = "versions";
            public const string Summary = "Returns the available versions of the triPOS API";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Base authorization descriptor. Its Route /authorization also starts the completion and
        /// incremental routes below.
        /// </summary>
        public static class Authorization
        {
            /// <summary>
            /// Backend method names behind this endpoint, kept as plain text. Some other classes
            /// list several names separated by a comma and a space.
            /// </summary>
            public const string ExpressMethods = "CreditCardAuthorization";

            /// <summary>
            /// Notes values are HTML fragments with links relative to the help pages, joined from
            /// several literals at compile time.
            /// </summary>
            public const string Notes = "This creates a transaction used to hold funds when the total amount of the purchase is unknown. " +
                "The Incremental Authorization HATEAOS link is supported for market codes that are supported by Express. Additionally, " +
                "this endpoint supports QuickChip/PreRead functionality. See <a href='../help/kb/QuickChipConfiguration.html'> QuickChip/PreRead documentation</a> for more information.";
            public const string Route = "/authorization";
            /// <summary>
            /// Gives /v1/authorization, and Href adds /api in front.
            /// </summary>
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "authorization";
            public const string Summary = "Creates a new card authorization based on the passed in parameters";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Completes an earlier authorization identified by its transaction id placeholder.
        /// </summary>
        public static class AuthorizationCompletion
        {
            public const string ExpressMethods = "CreditCardAuthorizationCompletion";
            public const string Notes = "This completes the original authorization and initiates and exchange of funds. The transactionId is the value returned by the original authorization.";
            /// <summary>
            /// Final segment after the transaction id. IncrementalAuthorization has the same layout
            /// with incremental in this place.
            /// </summary>
            public const string SubPath = "completion";
            /// <summary>
            /// Builds /authorization/{transactionId}/completion from Authorization.Route and
            /// SubPath, so Href is /api/v1/authorization/{transactionId}/completion. One-parameter
            /// Create fills in the transaction id.
            /// </summary>
            public const string Route = Authorization.Route + "/{transactionId}/" + SubPath;
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "authorizationCompletion";
            public const string Summary = "Updates a previous card authorization with the final totals";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Same shape as AuthorizationCompletion under a different final segment.
        /// </summary>
        public static class IncrementalAuthorization
        {
            public const string ExpressMethods = "CreditCardIncrementalAuthorization";
            public const string Notes = "This increments the original authorization by the given transactionAmount. " +
                                        "The transactionId is the value returned by the original authorization. <a href='../help/kb/incrementalAuth.html'>More&raquo;</a>";
            public const string SubPath = "incremental";
            /// <summary>
            /// With ApiV1.Route added this becomes /v1/authorization/{transactionId}/incremental;
            /// Create with abc gives /api/v1/authorization/abc/incremental.
            /// </summary>
            public const string Route = Authorization.Route + "/{transactionId}/" + SubPath;
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "incrementalAuthorization";
            public const string Summary = "Increases a previous card authorization by the given transactionAmount";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Plain route with no placeholders, so every Create overload that fills placeholders
        /// returns /api/v1/balance unchanged.
        /// </summary>
        public static class Balance
        {
            public const string ExpressMethods = "GiftCardBalanceInquiry";

            public const string Route = "/balance";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "balance";
            public const string Summary = "Requests a balance for a gift/loyalty card";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Lane-scoped endpoint whose route already holds the lane placeholder.
        /// </summary>
        public static class Barcode
        {
            /// <summary>
            /// With {laneId} in the route, one-parameter Create turns the Link into, for example,
            /// /api/v1/barcode/7.
            /// </summary>
            public const string Route = "/barcode/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "barcode";
            public const string Notes = "Use the barcode endpoint to initiate and retrieve the data from a barcode scan of a capable PIN pad. " +
                                        "See <a href='../help/kb/barcode.html'>barcode documentation</a> for more information.";
            public const string Summary = "Initiates and retrieves the data from a barcode scan.";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Like Barcode, this route ends in {laneId} and needs a lane value from Create to become a
        /// usable href.
        /// </summary>
        public static class BinQuery
        {
            public const string ExpressMethods = "EnhancedBINQuery";
            public const string Route = "/binQuery/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "binQuery";
            public const string Summary = "Determine if a card falls into a specific BIN range such as prepaid, healthcare, or debit";
            public const string Notes = "Use the GET /binQuery/{laneId} endpoint to determine if a card falls into a specific BIN range such as prepaid, healthcare, or debit. The BIN query endpoint always makes an online call to the host in order to ensure the most up-to-date BIN information. If the card swiped or inserted is not found in the online BIN table, this endpoint returns a 404 Not Found HTTP response.";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Parent of the configuration descriptors. Its Route /configuration sits between
        /// ApiV1.Route and each child's Route.
        /// </summary>
        public static class Configuration
        {
            public const string Route = "/configuration";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "configuration";
            public const string Summary = "Retrieve the HATEOAS links for accessing and modifying the triPOS configuration";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Application settings, read side.
        /// </summary>
        public static class ConfigurationApplicationGet
        {
            public const string Route = "/application";
            /// <summary>
            /// Three segments joined: /v1, /configuration and /application.
            /// </summary>
            public const string Path = ApiV1.Route + Configuration.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "applicationConfiguration";
            public const string Summary = "Retrieve application settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Has no Route of its own and reuses the GET route. Both descriptors therefore share Path
        /// /v1/configuration/application and rel applicationConfiguration, and differ only by verb.
        /// </summary>
        public static class ConfigurationApplicationPut
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationApplicationGet.Route;
            public const string Relation = "applicationConfiguration";
            public const string Href = ApiRoot + Path;
            public const string Summary = "Update application settings";
            public const string Verbs = "PUT";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Lane-scoped card read. It shares rel card with CardDiscoveryGet below, which has the
        /// same path without {laneId}.
        /// </summary>
        public static class CardGet
        {
            public const string Route = "/card/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "card";
            public const string Summary = "Get card info";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Route /card has no placeholder, so this Link is used as is, apart from the request base.
        /// </summary>
        public static class CardDiscoveryGet
        {
            public const string Route = "/card";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "card";
            public const string Summary = "Return a list of the triPOS Card endpoints";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Has only Route, Path and Summary. With no Href and no Link there is no template to pass
        /// to Create, so this descriptor never yields a link object.
        /// </summary>
        public static class CardDiscoveryGetDeprecated
        {
            public const string Route = "/pinpad/card";
            public const string Path = ApiV1.Route + Route;
            public const string Summary = "[Deprecated] Use /v1/card instead";
        }

        /// <summary>
        /// Same shape as the other deprecated descriptors: the old /pinpad/card/{laneId} path plus
        /// a Summary naming the current route.
        /// </summary>
        public static class CardGetDeprecated
        {
            public const string Route = "/pinpad/card/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Summary = "[Deprecated] Use /v1/card/{laneId} instead";
        }

        /// <summary>
        /// /card/financial and /card/nonfinancial extend /card, but are spelled as literals rather
        /// than built from CardDiscoveryGet.Route.
        /// </summary>
        public static class FinancialCardDiscoveryGet
        {
            public const string Route = "/card/financial";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "financialCard";
            public const string Summary = "Return a list of the triPOS FinancialCard endpoints";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Non-financial counterpart of the financial discovery descriptor, with its own rel
        /// nonFinancialCard.
        /// </summary>
        public static class NonFinancialCardDiscoveryGet
        {
            public const string Route = "/card/nonfinancial";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "nonFinancialCard";
            public const string Summary = "Return a list of the triPOS NonFinancialCard endpoints";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Shares rel financialCard with the discovery descriptor and adds the {laneId}
        /// placeholder.
        /// </summary>
        public static class FinancialCardGet
        {
            public const string Route = "/card/financial/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "financialCard";
            public const string Summary = "Get financial card info";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Same route as NonFinancialCard further down, but with rel nonFinancialCard, so the two
        /// templates produce identical hrefs under different relations.
        /// </summary>
        public static class NonFinancialCardGet
        {
            public const string Route = "/card/nonfinancial/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "nonFinancialCard";
            public const string Summary = "Get non-financial card info";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Old /pinpad prefix form of /v1/card/financial. It holds only path and summary, with no
        /// link.
        /// </summary>
        public static class FinancialCardDiscoveryGetDeprecated
        {
            public const string Route = "/pinpad/card/financial";
            public const string Path = ApiV1.Route + Route;
            public const string Summary = "[Deprecated] Use /v1/card/financial instead";
        }

        /// <summary>
        /// Old /pinpad form of the non-financial listing. It holds only path and summary.
        /// </summary>
        public static class NonFinancialCardDiscoveryGetDeprecated
        {
            public const string Route = "/pinpad/card/nonfinancial";
            public const string Path = ApiV1.Route + Route;
            public const string Summary = "[Deprecated] Use /v1/card/nonfinancial instead";
        }

        /// <summary>
        /// Old /pinpad form of the lane-scoped financial card path.
        /// </summary>
        public static class FinancialCardGetDeprecated
        {
            public const string Route = "/pinpad/card/financial/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Summary = "[Deprecated] Use /v1/card/financial/{laneId} instead";
        }

        /// <summary>
        /// Old /pinpad form of the lane-scoped non-financial card path.
        /// </summary>
        public static class NonFinancialCardGetDeprecated
        {
            public const string Route = "/pinpad/card/nonfinancial/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Summary = "[Deprecated] Use /v1/card/nonfinancial/{laneId} instead";
        }

        /// <summary>
        /// Listing endpoint without a lane. Selection below adds {laneId} and keeps the same rel
        /// selection.
        /// </summary>
        public static class SelectionDiscovery
        {
            public const string Route = "/selection";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "selection";
            public const string Summary = "The list of links for the selection endpoints including only lanes with a pinpad capable of selection entry";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Lane-scoped selection prompt; one-parameter Create fills in the lane.
        /// </summary>
        public static class Selection
        {
            public const string Notes = "Use the selection endpoint to get cardholder selections via the pinpad. " +
                "See <a href='../help/kb/selection.html'>selection documentation</a> for more information.";
            public const string Route = "/selection/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "selection";
            public const string Summary = "Displays the specified selection form";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Lane-scoped input prompt, built the same way as Selection.
        /// </summary>
        public static class Input
        {
            public const string Notes = "Use the input endpoint to prompt the cardholder for input. " +
                "This endpoint returns an HTTP status code of 200 if the cardholder pressed the ok or cancel button. " +
                "See <a href='../help/kb/input.html'>input documentation</a> for more information.";
            public const string Route = "/input/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "input";
            public const string Summary = "Displays the prompt associated to the promptType and accepts input text from the card holder";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Display takes no lane placeholder in its route, unlike Input and Selection, so its href
        /// is always /api/v1/display before the request base.
        /// </summary>
        public static class Display
        {
            public const string Notes = "Use the display endpoint to display a text on the PIN pad. " +
                "This endpoint returns an HTTP status code of 200 if the text was successfully displayed on the PIN pad. " +
                "See <a href='../help/kb/display.html'>display documentation</a> fore more information.";

            public const string Route = "/display";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "display";
            public const string Summary = "Displays a text on the PIN pad.";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Host settings, read side. Its Route /host is the same text as StatusHost.Route but sits
        /// under /configuration here.
        /// </summary>
        public static class ConfigurationHostGet
        {
            public const string Route = "/host";
            public const string Path = ApiV1.Route + Configuration.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "hostConfiguration";
            public const string Summary = "Get host settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Reuses ConfigurationHostGet.Route, so GET and PUT share the path /v1/configuration/host
        /// and the rel hostConfiguration.
        /// </summary>
        public static class ConfigurationHostPut
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationHostGet.Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "hostConfiguration";
            public const string Summary = "Update host settings";
            public const string Verbs = "PUT";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }    

        /// <summary>
        /// /lanes is the middle segment for all lane descriptors below: /v1/configuration/lanes,
        /// then /ip or /serial, then optionally /{laneId}.
        /// </summary>
        public static class ConfigurationLanesGet
        {
            public const string Route = "/lanes";
            public const string Path = ApiV1.Route + Configuration.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "lanesConfiguration";
            public const string Summary = "Retrieve all lanes settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Reboot action posted to a fixed path.
        /// </summary>
        public static class RebootWithLaneIdPost
        {
            public const string Notes = "Use the reboot endpoint to reboot a specified PIN pad. " + 
                                        "See <a href='../help/kb/reboot.html'>reboot documentation</a> for more information.";
            /// <summary>
            /// The route has no placeholder, so Href is /api/v1/reboot and Create with parameters
            /// leaves it unchanged.
            /// </summary>
            public const string Route = "/reboot";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "Reboot";
            public const string Summary = "Reboots a specified lane";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// IP lane listing.
        /// </summary>
        public static class ConfigurationLanesGetAllIpLanes
        {
            public const string Route = "/ip";
            /// <summary>
            /// Four segments joined give /v1/configuration/lanes/ip.
            /// </summary>
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "ipLanesConfiguration";
            public const string Summary = "Retrieve all IP lane settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Serial counterpart of the IP lane listing.
        /// </summary>
        public static class ConfigurationLanesGetAllSerialLanes
        {
            public const string Route = "/serial";
            /// <summary>
            /// Gives /v1/configuration/lanes/serial.
            /// </summary>
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "serialLanesConfiguration";
            public const string Summary = "Retrieve all serial lane settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Appends a literal /{laneId}, the same text as ConfigurationLanesIpGet.Route. DELETE, GET
        /// and PUT therefore share one path and the rel ipLane, and differ only by verb.
        /// </summary>
        public static class ConfigurationLanesIpDelete
        {
            /// <summary>
            /// Resolves to /v1/configuration/lanes/ip/{laneId}; one-parameter Create with 3 gives
            /// /api/v1/configuration/lanes/ip/3.
            /// </summary>
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + ConfigurationLanesGetAllIpLanes.Route + "/{laneId}";
            public const string Href = ApiRoot + Path;
            public const string Relation = "ipLane";
            public const string Summary = "Delete ip lanes settings for lane with laneId";
            public const string Verbs = "DELETE";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Read one IP lane. Route /{laneId} is appended to the IP listing path.
        /// </summary>
        public static class ConfigurationLanesIpGet
        {
            public const string Route = "/{laneId}";
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + ConfigurationLanesGetAllIpLanes.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "ipLane";
            public const string Summary = "Retrieve specific IP lane settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Creation goes to the collection path with no lane id, so Create needs no parameters for
        /// this Link.
        /// </summary>
        public static class ConfigurationLanesIpPost
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + ConfigurationLanesGetAllIpLanes.Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "ipLane";
            public const string Summary = "Creates lane settings with options for IP Address and IP Port";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Update one IP lane through the same path as GET and DELETE.
        /// </summary>
        public static class ConfigurationLanesIpPut
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + ConfigurationLanesGetAllIpLanes.Route + "/{laneId}";
            public const string Href = ApiRoot + Path;
            public const string Relation = "ipLane";
            public const string Summary = "Updates IP lanes settings";
            public const string Verbs = "PUT";

            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Serial mirror of ConfigurationLanesIpDelete, with rel serialLane.
        /// </summary>
        public static class ConfigurationLanesSerialDelete
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + ConfigurationLanesGetAllSerialLanes.Route + "/{laneId}";
            public const string Href = ApiRoot + Path;
            public const string Relation = "serialLane";
            public const string Summary = "Delete serial lanes settings for lane with laneId";
            public const string Verbs = "DELETE";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Read one serial lane. Its Route is the same /{laneId} text used by
        /// ConfigurationLanesIpGet.
        /// </summary>
        public static class ConfigurationLanesSerialGet
        {
            public const string Route = "/{laneId}";
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + ConfigurationLanesGetAllSerialLanes.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "serialLane";
            public const string Summary = "Retrieve specific serial lane settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Creation goes to /v1/configuration/lanes/serial with no lane placeholder.
        /// </summary>
        public static class ConfigurationLanesSerialPost
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + ConfigurationLanesGetAllSerialLanes.Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "serialLane";
            public const string Summary = "Creates lane settings with options for serial device";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Update one serial lane at /v1/configuration/lanes/serial/{laneId}.
        /// </summary>
        public static class ConfigurationLanesSerialPut
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationLanesGet.Route + ConfigurationLanesGetAllSerialLanes.Route + "/{laneId}";
            public const string Href = ApiRoot + Path;
            public const string Relation = "serialLane";
            public const string Summary = "Updates serial lanes settings";
            public const string Verbs = "PUT";           

            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Server settings, read side. Its Route is reused by ConfigurationServerPut.
        /// </summary>
        public static class ConfigurationServerGet
        {
            public const string Route = "/server";
            public const string Path = ApiV1.Route + Configuration.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "serverConfiguration";
            public const string Summary = "Retrieve server settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Same path and rel as ConfigurationServerGet, with the PUT verb.
        /// </summary>
        public static class ConfigurationServerPut
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationServerGet.Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "serverConfiguration";
            public const string Summary = "Update server settings";
            public const string Verbs = "PUT";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Transaction settings, read side.
        /// </summary>
        public static class ConfigurationTransactionGet
        {
            public const string Route = "/transaction";
            public const string Path = ApiV1.Route + Configuration.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "transactionConfiguration";
            public const string Summary = "Retrieve transaction settings";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Same path and rel as ConfigurationTransactionGet, with the PUT verb.
        /// </summary>
        public static class ConfigurationTransactionPut
        {
            public const string Path = ApiV1.Route + Configuration.Route + ConfigurationTransactionGet.Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "transactionConfiguration";
            public const string Summary = "Update transaction settings";
            public const string Verbs = "PUT";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Credit force descriptor, nested under the force listing by path.
        /// </summary>
        public static class CreditCardForce
        {
            public const string Notes = "This endpoint supports QuickChip/PreRead functionality. See <a href='../help/kb/QuickChipConfiguration.html'> QuickChip/PreRead documentation</a> for more information.";
            public const string ExpressMethods = "CreditCardForce";
            public const string Route = "/credit";
            /// <summary>
            /// Uses the literal /force, the same text as Force.Route, giving Path /v1/force/credit
            /// and Href /api/v1/force/credit.
            /// </summary>
            public const string Path = ApiV1.Route + "/force" + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "forceCredit";
            public const string Summary = "Creates a new credit card force based on the passed in amounts";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Plain route /ebtVoucher under /v1, with no placeholders.
        /// </summary>
        public static class EbtVoucher
        {
            public const string ExpressMethods = "EbtVoucher";
            public const string Route = "/ebtVoucher";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "ebtVoucher";
            public const string Summary = "Creates a new EBT voucher sale based on the passed in amount";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Plain GET route; its Summary marks it deprecated, but unlike the deprecated path-only
        /// classes it still has a Link.
        /// </summary>
        public static class PinPadSelection
        {
            public const string Route = "/pinPadSelectionPrompt";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "pinPadSelectionPrompt";
            public const string Summary = "[Deprecated] Displays a custom PIN pad prompt with custom selection options";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Listing endpoint; CreditCardForce's path extends its /force segment.
        /// </summary>
        public static class Force
        {
            public const string Route = "/force";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "force";
            public const string Summary = "Returns a the list of force endpoints";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Parent of the gift descriptors. Each child Path is /v1/gift plus its own Route.
        /// </summary>
        public static class Gift
        {
            public const string Route = "/gift";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "gift";
            public const string Summary = "Return the endpoints used to manage Gallaria & Valutec Gift Cards";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Gives /v1/gift/activate.
        /// </summary>
        public static class GiftActivate
        {
            public const string ExpressMethods = "GiftCardActivate";

            public const string Route = "/activate";
            public const string Path = ApiV1.Route + Gift.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "activateGift";
            public const string Summary = "Activates the given gift/loyalty card with the specified amount";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Balance transfer between cards, posted to a fixed path.
        /// </summary>
        public static class GiftBalanceTransfer
        {
            public const string Notes = "Notes for the Valutec Gift program:<br> " +
                "• Only one source (From) card can be used (AlternateCardNumber1).<br> " +
                "• Source (From) card must be Active, and Destination (To) card must be Inactive. Upon a successful GiftCardBalanceTransfer request, the From card will automatically be Deactivated, and the To card will automatically be Activated.<br> " +
                "Notes for the Gallaria Core Gift program:<br> " +
                "• Up to three source (From) cards can be used.<br> " +
                "• Source (From) cards must be Active, but Destination (To) cards may be Active or Inactive. Upon a successful GiftCardBalanceTransfer request, the From cards will automatically be Deactivated, and the To card will automatically be Activated (if not already previously Active).";
            public const string ExpressMethods = "GiftCardBalanceTransfer";
            public const string Route = "/balanceTransfer";
            /// <summary>
            /// Gives /v1/gift/balanceTransfer, with no placeholders.
            /// </summary>
            public const string Path = ApiV1.Route + Gift.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "balanceTransferGift";
            public const string Summary = "Transfer funds from one card to another";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Gift card close, posted to a fixed path.
        /// </summary>
        public static class GiftClose
        {
            public const string Notes = "This is used to close an active Valutec gift/loyalty card and reduce its balance to $0.  Close may be used to either close a card due to fraudulent use, or, if the customer demands a refund, it may be used to provide a full cash refund of the remaining balance on the card.  Once this close request is complete, the gift/loyalty card number is closed and can no longer be used (i.e. cannot be re-activated).";
            public const string ExpressMethods = "GiftCardClose";
            public const string Route = "/close";
            /// <summary>
            /// Gives /v1/gift/close.
            /// </summary>
            public const string Path = ApiV1.Route + Gift.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "closeGift";
            public const string Summary = "Close a Valutec gift/loyalty card";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Gives /v1/gift/reload through the same Gift.Route prefix.
        /// </summary>
        public static class GiftReload
        {
            public const string ExpressMethods = "GiftCardReload";

            public const string Route = "/reload";
            public const string Path = ApiV1.Route + Gift.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "reloadGift";
            public const string Summary = "Reloads the given gift/loyalty card with the specified amount";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Report posted under /v1/gift/report. Its Summary is an empty string rather than null.
        /// </summary>
        public static class GiftReport
        {
            public const string Route = "/report";
            public const string Path = ApiV1.Route + Gift.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "reportGift";
            public const string Summary = "";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Gift card unload, posted to a fixed path.
        /// </summary>
        public static class GiftUnload
        {
            public const string Notes = "This is used to remove funds from an existing active Valutec gift card.  The Unload is typically associated with a payment transaction at the POS register when the merchant wishes to decrease the balance of the card due to a cash.  This method could also be used to adjust the balance due to a processing or customer service issue.  This method will result in the card being deactivated, though the card can be re-activated and used again.";
            public const string ExpressMethods = "GiftCardUnload";

            public const string Route = "/unload";
            /// <summary>
            /// Gives /v1/gift/unload.
            /// </summary>
            public const string Path = ApiV1.Route + Gift.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "unloadGift";
            public const string Summary = "Remove funds from a Valutec gift card";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Payment account creation. Its Route /paymentAccount is reused by PaymentAccountPut and
        /// PaymentAccountDelete.
        /// </summary>
        public static class PaymentAccountPost
        {
            public const string Notes = "This completes the original authorization and initiates and exchange of funds. The transactionId is the value returned by the original authorization.";
            public const string ExpressMethods = "PaymentAccountCreate";
            public const string Route = "/paymentAccount";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            /// <summary>
            /// Post, Put and Delete all use rel paymentAccountCredit, so a client tells their links
            /// apart only by method.
            /// </summary>
            public const string Relation = "paymentAccountCredit";
            public const string Summary = "Creates a card account token based on the given data";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Older path ending in /credit. It holds only Path and Summary, with no link.
        /// </summary>
        public static class PaymentAccountCreditPostDeprecated
        {
            public const string Path = ApiV1.Route + "/paymentAccount/credit";
            public const string Summary = "[Deprecated] Use /v1/paymentAccount instead";
        }

        /// <summary>
        /// Older update path, /v1/paymentAccount/{paymentAccountId}/credit. It holds only Path and
        /// Summary.
        /// </summary>
        public static class PaymentAccountCreditPutDeprecated
        {
            public const string Path = ApiV1.Route + "/paymentAccount/{paymentAccountId}/credit";
            public const string Summary = "[Deprecated] Use /v1/paymentAccount/{paymentAccountId} instead";
        }

        /// <summary>
        /// Update of one payment account, addressed by its id placeholder.
        /// </summary>
        public static class PaymentAccountPut
        {
            public const string ExpressMethods = "PaymentAccountUpdate";
            public const string Route = "/{paymentAccountId}";
            /// <summary>
            /// Joins to /v1/paymentAccount/{paymentAccountId}; Create with an id fills the only
            /// placeholder.
            /// </summary>
            public const string Path = ApiV1.Route + PaymentAccountPost.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "paymentAccountCredit";
            public const string Summary = "Updates a payment account based on the given data";
            public const string Verbs = "PUT";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Deletion of one payment account.
        /// </summary>
        public static class PaymentAccountDelete
        {
            public const string Notes = "This endpoint deletes a payment account created with POST /api/v1/paymentAccount. This endpoint returns an HTTP status code of 200 if the payment account was successfully deleted. Other HTTP status code responses indicate failure. If the payment account is not found, an HTTP status code 404 is returned. After a successful delete, this endpoint will continue to return HTTP status code 200 until the Express processing platform purges the payment account from the system. Payment account purge typically happens within 48 hours. After 48 hours, this endpoint will return a 404 Not Found HTTP status code for the deleted payment account.";
            public const string ExpressMethods = "PaymentAccountDelete";
            /// <summary>
            /// Combines PaymentAccountPost.Route and PaymentAccountPut.Route, giving the same path
            /// as the PUT descriptor with the DELETE verb.
            /// </summary>
            public const string Path = ApiV1.Route + PaymentAccountPost.Route + PaymentAccountPut.Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "paymentAccountCredit";
            public const string Summary = "Marks the given payment account for deletion";
            public const string Verbs = "DELETE";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Card refund posted to a fixed path.
        /// </summary>
        public static class Refund
        {
            public const string Notes = "Creates a new card refund based on the passed in parameters. " +
                                        "<a href='../help/kb/refund.html'>More&raquo;</a>" +
                                        "  Additionally, this endpoint supports QuickChip/PreRead functionality. See <a href='../help/kb/QuickChipConfiguration.html'> QuickChip/PreRead documentation</a> for more information.";
            /// <summary>
            /// Several backend method names kept in one comma-separated string.
            /// </summary>
            public const string ExpressMethods = "CreditCardCredit, GiftCardCredit, DebitCardReturn";
            public const string Route = "/refund";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "refund";
            public const string Summary = "Creates a new card refund based on the passed in parameters";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Older /v1/credit path kept only as text, with no link.
        /// </summary>
        public static class RefundDeprecated
        {
            public const string Route = "/credit";
            public const string Path = ApiV1.Route + Route;
            public const string Summary = "[Deprecated] Use /v1/refund instead";
        }

        /// <summary>
        /// Refund against a stored payment account.
        /// </summary>
        public static class PaymentAccountRefund
        {
            public const string ExpressMethods = "CreditCardCredit";

            /// <summary>
            /// Starts with the literal /refund and adds the account id, so Path is
            /// /v1/refund/{paymentAccountId}. TokenRefund's /refund/token is a separate literal
            /// route, not a filled placeholder.
            /// </summary>
            public const string Route = "/refund/{paymentAccountId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "paymentAccountRefund";
            public const string Summary = "Creates a new payment account refund based on the passed in parameters";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Return of an earlier transaction.
        /// </summary>
        public static class Return
        {
            public const string ExpressMethods = "CreditCardReturn, GiftCardReturn";
            /// <summary>
            /// Two placeholders: the two-parameter or PaymentType Create overloads fill
            /// transactionId first and paymentType second. For example, abc and a member named Gift
            /// give /api/v1/return/abc/gift.
            /// </summary>
            public const string Route = "/return/{transactionId}/{paymentType}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Notes = "Creates a new card return based on the passed in parameters. " +
                                        "<a href='../help/kb/return.html'>More&raquo;</a>";
            public const string Relation = "return";
            public const string Summary = "Creates a new card return based on the passed in parameters";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Older form with the payment type after /return. It holds only Path and Summary.
        /// </summary>
        public static class ReturnDeprecated
        {
            public const string Path = ApiV1.Route + "/sale/{transactionId}/return/{paymentType}";
            public const string Summary = "[Deprecated] Use /v1/return/{transactionId}/{paymentType} instead";
        }

        /// <summary>
        /// Token creation from an earlier transaction.
        /// </summary>
        public static class CreatePaymetricTokenWithTransId
        {
            public const string ExpressMethods = "TokenCreateWithTransId";
            /// <summary>
            /// Puts {transactionId} after the token route; CreatePaymetricToken below has the same
            /// route without it.
            /// </summary>
            public const string Route = "/token/paymetric/{transactionId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "createPaymetricTokenWithTransId";
            public const string Summary = "Creates a Paymetric token based on a previous transaction ID";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Swipe variant: no placeholder, so Href is /api/v1/token/paymetric.
        /// </summary>
        public static class CreatePaymetricToken
        {
            public const string ExpressMethods = "TokenCreate";
            public const string Route = "/token/paymetric";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "createPaymetricToken";
            public const string Summary = "Creates a Paymetric token based on a card swipe";
            public const string Verbs = "POST";
            public const string Notes = "This endpoint is for swipe capable paymetric token creation.";

            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Same layout as CreatePaymetricTokenWithTransId under /token/omni.
        /// </summary>
        public static class CreateOmniTokenWithTransId
        {
            public const string ExpressMethods = "TokenCreateWithTransId";
            public const string Route = "/token/omni/{transactionId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "createOmniTokenWithTransId";
            public const string Summary = "Creates a Omni token based on a previous transaction ID";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Swipe variant of the /token/omni route, with no placeholder.
        /// </summary>
        public static class CreateOmniToken
        {
            public const string ExpressMethods = "TokenCreate";
            public const string Route = "/token/omni";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "createOmniToken";
            public const string Summary = "Creates a Omni token based on a card swipe";
            public const string Verbs = "POST";
            public const string Notes = "This endpoint is for swipe capable omni token creation.";

            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Plain POST route /v1/receipt.
        /// </summary>
        public static class Receipt
        {
            public const string Route = "/receipt";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "receipt";
            public const string Summary = "Prints a receipt on a PIN pad using the posted data.";
            public const string Verbs = "POST";
            public const string Notes = "This endpoint supports printing functionality. See <a href='../help/kb/Receipt.html'> Receipt documentation</a> for more information.";

            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Full reversal of an earlier transaction.
        /// </summary>
        public static class Reversal
        {
            public const string ExpressMethods = "CreditCardReversal, DebitCardReversal, GiftCardReversal";
            /// <summary>
            /// Same two-placeholder layout as Return, so the PaymentType Create overload suits it.
            /// </summary>
            public const string Route = "/reversal/{transactionId}/{paymentType}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "reversal";
            public const string Summary = "Creates a new full reversal based on given transaction ID, payment type, and the passed in amounts";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Partial reversal of an earlier transaction.
        /// </summary>
        public static class PartialReversal
        {
            public const string ExpressMethods = "CreditCardReversal";
            /// <summary>
            /// Embeds a fixed query ?type=partial after the route. The placeholder pattern only
            /// touches the braces, so one-parameter Create with abc gives
            /// /api/v1/reversal/abc/credit?type=partial.
            /// </summary>
            public const string Route = "/reversal/{transactionId}/credit?type=partial";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "reversalPartial";
            public const string Summary = "";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Card sale posted to /v1/sale.
        /// </summary>
        public static class Sale
        {
            public const string Notes = "Review this document for information on requiring the PIN pad to prompt for the cardholder to accept the <a href='../help/kb/convenienceFeeAmount.html'>convenienceFeeAmount.</a> Additionally, this endpoint supports QuickChip/PreRead functionality. See <a href='../help/kb/QuickChipConfiguration.html'> QuickChip/PreRead documentation</a> for more information.";
            public const string ExpressMethods = "CreditCardSale, DebitCardSale, GiftCardSale";
            public const string Route = "/sale";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "sale";
            public const string Summary = "Creates a new card sale based on the passed in amounts.";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Sale against a stored payment account.
        /// </summary>
        public static class PaymentAccountSale
        {
            public const string ExpressMethods = "CreditCardSale";

            /// <summary>
            /// /sale/{paymentAccountId} shares the /sale prefix with TokenSale's /sale/token, where
            /// token is literal text rather than a placeholder.
            /// </summary>
            public const string Route = "/sale/{paymentAccountId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "paymentAccountSale";
            public const string Summary = "Creates a new payment account sale based on the passed in amounts";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Authorization against a stored payment account, at /v1/authorization/{paymentAccountId}.
        /// </summary>
        public static class PaymentAccountAuthorization
        {
            public const string ExpressMethods = "CreditCardAuthorization";

            public const string Route = "/authorization/{paymentAccountId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "paymentAccountAuthorization";
            public const string Summary = "Creates a new payment account authorization based on the passed in amounts";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Scrolling display, posted to a fixed path.
        /// </summary>
        public static class ScrollingDisplay
        {
            public const string Notes = "Use the scrolling display endpoint to repeatedly add items to a scroll area of the PIN pad screen while displaying the subtotal, tax, and total of the transaction. " +
                "This endpoint returns an HTTP status code of 200 if the text was successfully displayed on the PIN pad. " +
                "See <a href='../help/kb/scrollingdisplay.html'>scrolling display documentation</a> fore more information.";

            /// <summary>
            /// No lane placeholder, like Display.
            /// </summary>
            public const string Route = "/scrollingDisplay";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "scrollingDisplay";
            public const string Summary = "Displays an item on an area of the PIN pad screen that scrolls as items are added.";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Test endpoint under /v1/test.
        /// </summary>
        public static class ServiceExceptionTest
        {
            public const string Route = "/test/serviceException";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "serviceExceptionTest";
            public const string Summary = "Throws a service exception for testing purposes";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Signature listing without a lane.
        /// </summary>
        public static class Signature
        {
            public const string Route = "/signature";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "signature";
            public const string Summary = "The list of links for the signature endpoints including only lanes with a pinpad capable of signature entry";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Lane-scoped signature form.
        /// </summary>
        public static class SignatureGet
        {
            /// <summary>
            /// Route /signature/{laneId} is reused by SignaturePost.
            /// </summary>
            public const string Route = "/signature/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "laneSignature";
            public const string Notes = "Use the signature endpoint to get a cardholder signature via the pinpad. " +
                "See <a href='../help/kb/signature.html'>signature documentation</a> for more information.";
            public const string Summary = "Displays the specified signature form";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// POST companion to SignatureGet.
        /// </summary>
        public static class SignaturePost
        {
            /// <summary>
            /// Reuses SignatureGet.Route, so GET and POST share /v1/signature/{laneId} and rel
            /// laneSignature.
            /// </summary>
            public const string Path = ApiV1.Route + SignatureGet.Route;
            public const string Relation = "laneSignature";
            public const string Href = ApiRoot + Path;
            public const string Summary = "";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Parent of the status descriptors. Each child Path is /v1/status plus its Route.
        /// </summary>
        public static class Status
        {
            public const string Route = "/status";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "status";
            public const string Summary = "Return a list of the triPOS status endpoints";
            public const string Verbs = "GET";
            public const string Notes = null;
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Host status check.
        /// </summary>
        public static class StatusHost
        {
            public const string ExpressMethods = "HealthCheck";

            public const string Route = "/host";
            /// <summary>
            /// Gives /v1/status/host. The same /host text appears under /configuration in
            /// ConfigurationHostGet.
            /// </summary>
            public const string Path = ApiV1.Route + Status.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "hostStatus";
            public const string Summary = "Get host status";
            public const string Verbs = "GET";
            public const string Notes = null;
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Lane status check.
        /// </summary>
        public static class StatusLane
        {
            /// <summary>
            /// Gives /v1/status/lane/{laneId}; Create with 2 yields /api/v1/status/lane/2.
            /// </summary>
            public const string Route = "/lane/{laneId}";
            public const string Path = ApiV1.Route + Status.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "laneStatus";
            public const string Summary = "Returns the current status of the given lane";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Echo endpoint.
        /// </summary>
        public static class StatusTripos
        {
            /// <summary>
            /// The {echo} placeholder takes the text to echo back, and one-parameter Create places
            /// that text into the path segment.
            /// </summary>
            public const string Route = "/triPOS/{echo}";
            public const string Path = ApiV1.Route + Status.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "triposStatus";
            public const string Summary = "Echos the text passed to triPOS. A successful echo indicates that triPOS is running and responding to requests";
            public const string Verbs = "GET";
            public const string Notes = null;
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Test endpoint at /v1/test/uncaughtException, next to ServiceExceptionTest.
        /// </summary>
        public static class UncaughtExceptionTest
        {
            public const string Route = "/test/uncaughtException";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "uncaughtExceptionTest";
            public const string Summary = "Throws an uncaught exception for testing purposes";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, HttpMethod.Get);
        }

        /// <summary>
        /// Void of an earlier transaction.
        /// </summary>
        public static class Void
        {
            public const string ExpressMethods = "CreditCardVoid";
            /// <summary>
            /// A single {transactionId} placeholder, so one-parameter Create gives, for example,
            /// /api/v1/void/abc.
            /// </summary>
            public const string Route = "/void/{transactionId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "void";
            public const string Summary = "Voids the previous transaction with the passed in transaction ID";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Same route as NonFinancialCardGet, but with rel nonFinancialCardRead.
        /// </summary>
        public static class NonFinancialCard
        {
            public const string Route = "/card/nonfinancial/{laneId}";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "nonFinancialCardRead";
            public const string Summary = "Prompts the user to swipe/insert a non-financial card and returns the track data in the result";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Plain POST route /v1/idle with no lane placeholder.
        /// </summary>
        public static class Idle
        {
            public const string Notes = "Use the idle endpoint to return the PIN pad to the idle screen. " +
                                        "See <a href='../help/kb/idle.html'>idle documentation</a> for more information.";
            public const string Route = "/idle";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "idle";
            public const string Summary = "Displays the idle screen on the specified PIN pad.";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Pre-read request posted to /v1/prereadcarddata.
        /// </summary>
        public static class PreReadCardData
        {
            public const string ExpressMethods = "CreditCardSale, DebitCardSale";
            public const string Notes = "Use the pre-read card data endpoint to initiate a pre-read transaction for quickchip";
            public const string Route = "/prereadcarddata";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "prereadcarddata";
            public const string Summary = "Prompts for/to pre-read card information (for QuickChip Pre-Read).";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Declares no Route or Href. Path is a literal that already contains /v1 and {laneId}, and
        /// the Link below is built from this Path.
        /// </summary>
        public static class StoredTransactions
        {
            public const string Path = "/v1/storedtransactions/{laneId}";
            public const string Relation = "storedtransactions";
            public const string Summary = "Retrieve all the stored transactions from the database.";
            public const string Verbs = "GET";
            public static readonly ApiLink Link = new ApiLink(Path, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Deletion of one stored transaction.
        /// </summary>
        public static class StoredTransactionsDelete
        {
            public const string Notes = "This endpoint deletes a stored transaction from triPOS based on a request ID. " +
                                        "This endpoint returns an HTTP status code of 200 if the stored transaction was successfully deleted. Other HTTP status code responses indicate failure. If the stored transaction is not found, an HTTP status code 404 is returned. After a successful delete, this endpoint will return a 404 Not Found HTTP status code for the deleted stored transaction.";
            /// <summary>
            /// Two placeholders here, laneId then requestIDToDelete.
            /// </summary>
            public const string Path = "/v1/storedtransactions/{laneId}/{requestIDToDelete}";
            /// <summary>
            /// A separate literal with a single placeholder, so one-parameter Create fills
            /// requestIDToDelete directly in the Link.
            /// </summary>
            public const string Href = "/api/v1/storedTransactions/{requestIDToDelete}";
            public const string Relation = "storedtransactions";
            public const string Summary = "Marks the given stored transaction for deletion";
            public const string Verbs = "DELETE";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Sale made with a token at /v1/sale/token.
        /// </summary>
        public static class TokenSale
        {
            public const string Notes = "See <a href='../help/kb/omniToken.html'>OmniToken documentation</a> for more information.";
            public const string ExpressMethods = "CreditCardSale";

            public const string Route = "/sale/token";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "tokenSale";
            public const string Summary = "Creates a new card sale using a token based on the passed in amounts";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Authorization made with a token at /v1/authorization/token.
        /// </summary>
        public static class TokenAuthorization
        {
            public const string Notes = "See <a href='../help/kb/omniToken.html'>OmniToken documentation</a> for more information.";
            public const string ExpressMethods = "CreditCardAuthorization";

            public const string Route = "/authorization/token";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "tokenAuthorization";
            public const string Summary = "Creates a new card authorization using a token based on the passed in amounts";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Refund made with a token at /v1/refund/token.
        /// </summary>
        public static class TokenRefund
        {
            public const string Notes = "See <a href='../help/kb/omniToken.html'>OmniToken documentation</a> for more information.";
            public const string ExpressMethods = "CreditCardRefund";

            public const string Route = "/refund/token";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "tokenRefund";
            public const string Summary = "Creates a new card refund using a token based on the passed in amounts";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Cancel action posted to /v1/cancel with no lane placeholder.
        /// </summary>
        public static class Cancel
        {
            public const string Notes = "Use cancel endpoint to cancel the PreRead transaction. " +
                                        "See <a href='../help/kb/cancel.html'>cancel documentation</a> for more information.";
            public const string Route = "/cancel";
            public const string Path = ApiV1.Route + Route;
            public const string Href = ApiRoot + Path;
            public const string Relation = "cancelTransaction";
            public const string Summary = "Cancel PreRead transaction at the lane level";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }

        /// <summary>
        /// Transaction query endpoint.
        /// </summary>
        public static class TransactionQuery
        {
            public const string ExpressMethods = "TransactionQuery";
            public const string Route = "/transactionQuery";
            public const string Path = ApiV1.Route + Route;
            /// <summary>
            /// Href has no placeholders, so the parameter-filling Create overloads return it
            /// unchanged. Only the request base, or a query string added through the QueryParamBag
            /// overload, changes the href.
            /// </summary>
            public const string Href = ApiRoot + Path;
            public const string Notes = "Gets a transaction details based on the passed in parameters";
            public const string Relation = "transactionQuery";
            public const string Summary = "Gets a transaction details based on the passed in parameters";
            public const string Verbs = "POST";
            public static readonly ApiLink Link = new ApiLink(Href, Relation, new HttpMethod(Verbs));
        }
    }
}
