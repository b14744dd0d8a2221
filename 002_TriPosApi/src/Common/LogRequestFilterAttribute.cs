/*
 * Logs each incoming request when running in the cloud environment. Execute builds a
 * TransactionSignature from the request and logs a transaction entry with the DTO. It then logs a
 * JSON envelope of the raw request tagged with that signature's acceptor, account and request ids.
 * GetRawRequest builds the envelope from the verb, URL, headers and body, and ToContent flattens
 * the headers into one string with sensitive values masked.
 */
using Newtonsoft.Json.Linq;
using ServiceStack;
using ServiceStack.Logging;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TriPos.Api.Common
{
    public class LogRequestFilterAttribute : RequestFilterAttribute
    {
        /// <summary>
        /// Header names matched case-insensitively whose values are replaced by Mask in the raw
        /// log.
        /// </summary>
        private static readonly string[] HeaderNameFilters = {
            "tp-express-account-token"
        };

        private const string Mask = "••••••";

        public LogRequestFilterAttribute() : base()
        {
            // A negative priority makes ServiceStack run this attribute ahead of global request
            // filters.
            this.Priority = -1;
        }

        public override void Execute(
            IRequest req,
            IResponse res,
            object requestDto)
        {
            // Outside the cloud environment the filter does nothing.
            if (TriPos.Shared.Utilities.EnvironmentUtility.IsCloud())
            {
                var transactionSignature = new TransactionSignature();
                transactionSignature.SetTransactionPropertiesFromRequest(req, null);

                TriPos.Shared.Logging.Log.LogTransactionEntry(transactionSignature, requestDto);

                TriPos.Shared.Logging.Log.LogRawRequest(new TriPos.Shared.Logging.RawLoggingObject
                {
                    RawString = GetRawRequest(req),
                    AcceptorId = transactionSignature.AcceptorId,
                    AccountId = transactionSignature.AccountId,
                    RequestId = transactionSignature.RequestId
                });
            }
        }

        private string GetRawRequest(IRequest req)
        {
            var envelope = new JObject
            {
                new JProperty("Verb", req.Verb),
                new JProperty("Url", $"{req.RawUrl}{req.QueryString}"),
            };

            var headerReq = req.Headers.AllKeys.Select(key => new KeyValuePair<string, IEnumerable<string>>(key, req.Headers.GetValues(key)));
            var header = ToContent(headerReq);

            envelope.Add("header", header);
            envelope.Add("RawBody", req.GetRawBody());

            return envelope.ToString();
        }

        private string ToContent(IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers)
        {
            var strBuilder = new StringBuilder();
            foreach (KeyValuePair<string, IEnumerable<string>> header in headers)
            {
                strBuilder.Append(header.Key);
                strBuilder.Append("=");
                // A filtered header's values all collapse into one mask, so
                // "tp-express-account-token: x, y" logs as "tp-express-account-token=••••••".
                strBuilder.Append(string.Join(",", HeaderNameFilters.Contains(header.Key, StringComparer.OrdinalIgnoreCase) ? new[] { Mask } : header.Value));
                strBuilder.Append("&");
            }

            // Drops the separator after the last header, giving e.g. "Accept=a,b&Host=h"; no
            // headers yields an empty string.
            return strBuilder.ToString().TrimEnd('&');
        }
    }
}
