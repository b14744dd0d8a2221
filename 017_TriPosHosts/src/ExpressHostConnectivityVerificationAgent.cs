/*
 * Checks whether the configured Express host URL can be reached and wraps the outcome in a
 * verification result. The constructor sets TLS 1.2 and stores the URL. Verify then returns
 * success at once in the cloud, or otherwise sends one request and reports true only for HTTP 200,
 * turning any exception into a logged false result.
 */
using System;
using System.Net;
using TriPos.Shared;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.Hosts
{
    public class ExpressHostConnectivityVerificationAgent : IVerificationAgent<ExpressHostConnectivityVerificationResult>
    {
        public string ExpressHostUrl { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressHostConnectivityVerificationAgent" /> class.
        /// </summary>
        /// <param name="expressHostUrl">The Express Host URL</param>
        public ExpressHostConnectivityVerificationAgent(string expressHostUrl)
        {
            // ServicePointManager is static, so this sets TLS 1.2 for every later web request in
            // the process, not just this agent's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            expressHostUrl.ThrowIfArgIsNullOrWhiteSpace(nameof(expressHostUrl));

            ExpressHostUrl = expressHostUrl;
        }

        /// <summary>
        /// Verifies connectivity to the Express host.
        /// </summary>
        /// <returns>The result of the verification.</returns>
        public ExpressHostConnectivityVerificationResult Verify()
        {
            // In the cloud no request is sent and connectivity is always reported as verified.
            if (EnvironmentUtility.IsCloud())
            {
                return new ExpressHostConnectivityVerificationResult(true);
            }

            try
            {
                var expressHostConnectivityTestRequest = (HttpWebRequest)WebRequest.Create(ExpressHostUrl);
                using (var response = (HttpWebResponse)expressHostConnectivityTestRequest.GetResponse())
                {
                    expressHostConnectivityTestRequest.Method = "HEAD";
                    // Only exactly 200 counts as reachable, so a 204 answer still yields false.
                    return new ExpressHostConnectivityVerificationResult(response.StatusCode == HttpStatusCode.OK);
                }
            }
            catch (Exception exception)
            {
                // GetResponse throws WebException for error statuses and network failures, so
                // these are logged at trace level and fall through to the false result below.
                Log.Trace($"{nameof(ExpressHostConnectivityVerificationAgent)}: Failed - ", exception);
            }

            return new ExpressHostConnectivityVerificationResult(false);
        }
    }
}
