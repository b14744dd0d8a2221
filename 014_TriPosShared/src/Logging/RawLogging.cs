/*
 * Holds a raw log string together with request context read from ServiceStack request headers.
 * Each setter first resets its field to an empty string, zero or Guid.Empty, then takes the
 * header's first value only when the name is present and, for the account id and request id, when
 * the value parses.
 */
using System;
using ServiceStack.Web;
using System.Linq;
using Newtonsoft.Json;

namespace TriPos.Shared.Logging
{
    public class RawLoggingObject
    {
        public string RawString { get; set; }
        public Guid? RequestId { get; set; }
        public int AccountId { get; set; }
        public string AcceptorId { get; set; }

        public void SetAcceptorIdFromRequestContext(IRequest requestContext)
        {
            AcceptorId = "";
            // AllKeys.Contains is an ordinal, case-sensitive match, so the header name must appear
            // in exactly this casing.
            if (requestContext.Headers.AllKeys.Contains("tp-express-acceptor-id"))
            {
                AcceptorId = requestContext.Headers.GetValues("tp-express-acceptor-id")[0];
            }
        }

        public void SetAccountIdFromRequestContext(IRequest requestContext)
        {
            AccountId = 0;
            if (requestContext.Headers.AllKeys.Contains("tp-express-account-id"))
            {
                int accountId = 0;
                string accountIdString = requestContext.Headers.GetValues("tp-express-account-id")?[0];
                if (accountIdString != null && int.TryParse(accountIdString, out accountId))
                {
                    AccountId = accountId;
                }
            }
        }

        public void SetRequestIdFromRequestContext(IRequest requestContext)
        {
            // Unlike TransactionSignature, a missing or malformed id leaves Guid.Empty here, not
            // null.
            RequestId = Guid.Empty;
            if (requestContext.Headers.AllKeys.Contains("tp-request-id"))
            {
                Guid requestId;
                if (Guid.TryParse(requestContext.Headers.GetValues("tp-request-id")[0], out requestId))
                {
                    RequestId = requestId;
                }
            }
        }
    }

    public class TransactionLoggingObject : LoggingObject, ITransactionSignature { }
}
