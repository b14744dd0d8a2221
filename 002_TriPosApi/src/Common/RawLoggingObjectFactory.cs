using ServiceStack.Web;
using System;
using System.Linq;
using TriPos.Shared.Logging;

namespace TriPos.Api.Common
{
    /// <summary>
    /// Provides a way to create a object used to log raw requests and responses
    /// </summary>
    public class RawLoggingObjectFactory
    {
        // This is filled in before processbuilder executes. 
        // This is needed to seperate what happens before this is 
        // safely set before process builder executes and after raw is 
        // orginaly logged before results of the responses transaction making results of raw logging inconstant or wrong if 
        // set it not correct place.
        public string RawString;

        /// <summary>
        /// RawString must already be set by the caller, otherwise the record logs whatever value
        /// was there before.
        /// </summary>
        public RawLoggingObject Create(IRequest requestContext)
        {
            return new RawLoggingObject
            {
                RawString = RawString,
                AcceptorId = SetAcceptorIdFromRequestContext(requestContext),
                AccountId = SetAccountIdFromRequestContext(requestContext),
                RequestId = SetRequestIdFromRequestContext(requestContext)
            };
        }

        private string SetAcceptorIdFromRequestContext(IRequest requestContext)
        {
            if (requestContext.Headers.AllKeys.Contains("tp-express-acceptor-id"))
            {
                // Only the first value is used when a header is repeated.
                return requestContext.Headers.GetValues("tp-express-acceptor-id")[0];
            }

            return "";
        }

        /// <summary>
        /// A missing or non-numeric account header gives 0.
        /// </summary>
        private int SetAccountIdFromRequestContext(IRequest requestContext)
        {
            if (requestContext.Headers.AllKeys.Contains("tp-express-account-id"))
            {
                string accountId = requestContext.Headers.GetValues("tp-express-account-id")?[0];
                if (accountId != null && Int32.TryParse(accountId, out int intAccountId))
                {
                    return intAccountId;
                }
            }

            return 0;
        }

        /// <summary>
        /// A missing or non-GUID tp-request-id gives Guid.Empty.
        /// </summary>
        private Guid SetRequestIdFromRequestContext(IRequest requestContext)
        {
            var guid = Guid.Empty;

            if (requestContext.Headers.AllKeys.Contains("tp-request-id"))
            {
                if (Guid.TryParse(requestContext.Headers.GetValues("tp-request-id")[0], out guid))
                {
                    return guid;
                }
            }

            return guid;
        }
    }
}
