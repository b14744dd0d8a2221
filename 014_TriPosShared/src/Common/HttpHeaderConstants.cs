/*
 * Names of the custom HTTP headers, all lowercase and prefixed with tp-. HTTP matches header names
 * without regard to case. As const strings, these values are copied into calling assemblies at
 * compile time, so a rename needs those assemblies rebuilt.
 */
namespace TriPos.Shared.Common
{
    public static class HttpHeaderConstants
    {
        public const string ApplicationIdKey = "tp-application-id";
        public const string ApplicationNameKey = "tp-application-name";
        public const string ApplicationVersionKey = "tp-application-version";
        public const string AuthorizationKey = "tp-authorization";
        public const string ExpressAcceptorId = "tp-express-acceptor-id";
        public const string ExpressAccountId = "tp-express-account-id";
        public const string ExpressAccountToken = "tp-express-account-token";
        public const string RequestId = "tp-request-id";
        public const string ReturnLogs = "tp-return-logs";
    }
}
