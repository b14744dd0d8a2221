using System;
using System.Linq;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Globally defined HTTP header constants
    /// </summary>
    public static class HttpHeaderConstants
    {
        // Request specific headers
        ///<summary>
        /// Used to pass account id
        /// </summary>
        public const string ApplicationIdKey = "tp-application-id";

        ///<summary>
        /// Used to pass custom value to identify the application that is calling
        /// </summary>
        public const string ApplicationNameKey = "tp-application-name";

        ///<summary>
        /// Used to pass custom value to identify the version of application that is calling
        /// </summary>
        public const string ApplicationVersionKey = "tp-application-version";

        ///<summary>
        /// Used to pass Authorization value set by client application.
        /// </summary>
        public const string AuthorizationKey = "tp-authorization";

        ///<summary>
        /// Used to pass account id
        /// </summary>
        public const string ExpressAcceptorId = "tp-express-acceptor-id";

        ///<summary>
        /// Used to pass account id
        /// </summary>    
        public const string ExpressAccountId = "tp-express-account-id";

        ///<summary>
        /// Used to pass account id
        /// </summary>     
        public const string ExpressAccountToken = "tp-express-account-token";

        ///<summary>
        /// Used to pass request id assigned by client. Ignored by POS engine for now.
        /// </summary>
        public const string RequestId = "tp-request-id";

        ///<summary>
        /// Used to ask the server to return logs to assist with debugging.
        /// </summary>
        public const string ReturnLogs = "tp-return-logs";

        // Response specific constants
        ///<summary>
        /// Response header used to return the CTAF from FinServ Blob
        /// </summary>
        public const string CtafObject = "tp-ctaf-object";

        /// <summary>
        /// The standard HTTP header name, unlike the others above, which carry the tp- prefix.
        /// </summary>
        public const string ContentType = "Content-Type";
    }
}
