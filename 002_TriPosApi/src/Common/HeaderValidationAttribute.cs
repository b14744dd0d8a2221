/*
 * Request filter that copies the tp-* headers onto ApiRequest DTOs, checks the required
 * application headers, then runs the configured IHeaderValidator against the master config. Header
 * checks throw before authorization starts. Security failures from the validator are instead
 * collected into an ApiResponse and written as a 401 in XML or JSON, and the response is closed so
 * the request ends there. In test mode outside the cloud, the failure body also carries a sample
 * tp-authorization header and signing logs built from the incoming request, showing a client how
 * to sign. Validator and ConfigFactory are dereferenced without checks, so both must be set before
 * Execute runs.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;

using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Web;

using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Logging;
using TriPos.Shared.Security;
using TriPos.Shared.Utilities;

using RouteAttribute = ServiceStack.RouteAttribute;

namespace TriPos.Api.Common
{
    public class HeaderValidationAttribute : ServiceStack.RequestFilterAttribute
    {
        /// <summary>
        /// Only SecurityException and VerboseSecurityException thrown by its ValidateRequest become
        /// a 401; any other exception escapes DoAuthorization uncaught.
        /// </summary>
        public IHeaderValidator Validator { get; set; }
        public IConfigFactory ConfigFactory { get; set; }

        public HeaderValidationAttribute()
        {
            // A negative priority makes ServiceStack run this filter ahead of filters left at the
            // default priority.
            Priority = -1;
        }

        /// <summary>
        /// Returns with nothing written when validation passes; on failure it fills and closes the
        /// response itself, so the outcome is visible only through the response state.
        /// </summary>
        public void DoAuthorization(IRequest req, IResponse res, object requestDto)
        {
            var response = new ApiResponse();
            var testMode = false;
            var showHelp = false;
            var contentType = req.ContentType;
            MasterConfig config = null;

            try
            {
                config = ConfigFactory.GetMasterConfig();
                // testMode is known before validation runs, so the catch blocks below can decide
                // how much detail to expose.
                testMode = ApplicationConfig.IsTestMode(config.Application.TestMode);
                Validator.ValidateRequest(testMode, config, req);
            }
            catch (VerboseSecurityException ex)
            {
                // In test mode the verbose text is split into log lines and showHelp suppresses
                // the help block below, since these logs already explain the failure; outside test
                // mode only a generic Security error is returned.
                if (testMode)
                {
                    SplitAndAddLogsToMessage(ex.VerboseMessage, response);
                    showHelp = true;
                    response.AddError(ex, string.Empty, string.Empty);
                }
                else
                {
                    response.AddError("Security", string.Empty);
                }
            }
            catch (SecurityException ex)
            {
                // Plain security failures are added with the exception itself, whatever the mode.
                response.AddError(ex, string.Empty, string.Empty);
            }

            if (response.HasErrors)
            {
                // In the cloud only a transaction-exit error is logged, with identifiers read from
                // the request headers and the response; no signing help is produced there.
                if (EnvironmentUtility.IsCloud())
                {
                    TransactionSignature logger = new TransactionSignature();
                    logger.SetTransactionSignatureFromRequestAndResponse(req, res);
                    Log.LogTransactionExitError(logger, requestDto);
                }
                else
                {
                    // testMode can only be true after GetMasterConfig returned, so config is
                    // non-null for the sample header built below.
                    if (testMode && !showHelp)
                    {
                        response.AddLog("---------- Test Mode Help For Signing Messages Start ----------");

                        var tpAuthorization = CreateSampleAuthorizationHeader(config, req);
                        
                        response.AddLog("Request headers should be in the following format, using ISO 8601 for the UTC requestdate:");
                        response.AddLog($"tp-authorization: {tpAuthorization}");

                        // The signing logs of the sample header follow the header itself, one
                        // entry per line.
                        SplitAndAddLogsToMessage(tpAuthorization.SigningLogs, response);

                        response.AddLog("---------- Test Mode Help For Signing Messages End ----------");
                    }
                }

                // From here the response is finished by hand: status 401, a text/plain fallback
                // type, the auth challenge and the echoed tp-request-id header.
                res.Dto = response;
                var message = $"Unauthorized request by IP {(req.UserHostAddress ?? "unknown")}";
                res.StatusCode = 401;
                res.StatusDescription = message;
                res.ContentType = "text/plain";
                res.AddHeader("WWW-Authenticate",
                    $"{string.Empty} realm=\"custom api\"");
                res.AddHeader("tp-request-id",
                    req.GetHeader("tp-request-id"));
                // contents starts as the plain message, so the finally block still has something
                // to write if serialization throws.
                var contents = message;
                try
                {
                    // Only an exact, case-insensitive application/xml selects XML; a value such as
                    // application/xml; charset=utf-8 falls through to JSON. The return still runs
                    // the finally block, so the XML body is written and the response closed, but
                    // the raw-response log below is skipped.
                    if (!string.IsNullOrWhiteSpace(contentType) &&
                        contentType.Equals("application/xml",
                            StringComparison.OrdinalIgnoreCase))
                    {
                        res.ContentType = "application/xml";
                        contents = XmlSerializer.SerializeToString(response);
                        return;
                    }
                    res.ContentType = "application/json";

                    contents = JsonSerializer.SerializeToString(response);

                    // Raw response logging happens only for JSON responses outside the cloud.
                    if (!EnvironmentUtility.IsCloud())
                    {
                        var rawLoggingObjectFactory = new RawLoggingObjectFactory { RawString = contents };
                        Log.LogRawResponse(rawLoggingObjectFactory.Create(req));
                    }
                }
                finally
                {
                    // Writing and then closing the response ends the request in ServiceStack, so
                    // the service behind this filter does not run.
                    res.Write(contents);
                    res.Close();
                }
            }
            else
            {
                // Success only logs a marker line, and the request goes on to the service.
                Log.Certification("========================= [Request Recieved] =========================");
            }
        }

        /// <summary>
        /// Runs header mapping, required-header checks and authorization in that order; the header
        /// checks throw InvalidRequestException or InvalidApplicationIdException before any
        /// signature work.
        /// </summary>
        public override void Execute(IRequest req, IResponse res, object requestDto)
        {
            var apiRequest = requestDto as ApiRequest;
            if (apiRequest != null)
            {
                // A missing header comes back as null from the header collection, leaving the DTO
                // field null for ValidateHeaders to reject.
                apiRequest.ApplicationId = req.Headers["tp-application-id"];
                apiRequest.ApplicationName = req.Headers["tp-application-name"];
                apiRequest.ApplicationVersion = req.Headers["tp-application-version"];
                apiRequest.AuthorizationSignature = req.Headers["tp-authorization"];
                apiRequest.ReturnLogs = ParseHeaderToBool(req, "tp-return-logs");
                apiRequest.CtafObject = ParseHeaderToBool(req, "tp-ctaf-object");

                // Express credentials are copied only when all three headers are non-blank; if any
                // one is missing, the DTO keeps whatever values it already had.
                if (!string.IsNullOrWhiteSpace(req.Headers["tp-express-acceptor-id"])
                    && !string.IsNullOrWhiteSpace(req.Headers["tp-express-account-id"])
                    && !string.IsNullOrWhiteSpace(req.Headers["tp-express-account-token"]))
                {
                    apiRequest.AcceptorId = req.Headers["tp-express-acceptor-id"];
                    apiRequest.AccountId = req.Headers["tp-express-account-id"];
                    apiRequest.AccountToken = req.Headers["tp-express-account-token"];
                }
            }

            ValidateHeaders(apiRequest);
            DoAuthorization(req, res, requestDto);
        }

        /// <summary>
        /// Checks run name, version, id, then id format, so the first failing one is the one
        /// reported; for example a tp-application-id of 12a passes the blank check and fails the
        /// integer parse.
        /// </summary>
        internal static void ValidateHeaders(ApiRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.ApplicationName))
            {
                throw new Shared.Exceptions.InvalidRequestException("The request header is missing [tp-application-name].");
            }

            if (string.IsNullOrWhiteSpace(request.ApplicationVersion))
            {
                throw new Shared.Exceptions.InvalidRequestException("The request header is missing [tp-application-version].");
            }

            if (string.IsNullOrWhiteSpace(request.ApplicationId))
            {
                throw new Shared.Exceptions.InvalidRequestException("The request header is missing [tp-application-id].");
            }

            if (!int.TryParse(request.ApplicationId, out var applicationId))
            {
                throw new InvalidApplicationIdException("The tp-application-id must be an integer.");
            }
        }

        /// <summary>
        /// Each '\n'-separated line becomes one log entry, so text with \r\n endings keeps the '\r'
        /// on each line; null or blank input adds nothing.
        /// </summary>
        private static void SplitAndAddLogsToMessage(string message, ApiResponse response)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                foreach (var messageToLog in message.Split('\n'))
                {
                    response.AddLog(messageToLog);
                }
            }
        }

        /// <summary>
        /// Only text that bool.TryParse accepts, such as true or FALSE, counts. Missing or blank
        /// headers, and values such as 1 or yes, give false, because TryParse also leaves result
        /// false on failure.
        /// </summary>
        private static bool ParseHeaderToBool(IRequest request, string key)
        {
            var result = false;
            var value = request.Headers[key];
            if (!string.IsNullOrWhiteSpace(value))
            {
                bool.TryParse(value, out result);
            }

            return result;
        }

        /// <summary>
        /// Builds a corrected tp-authorization header for the help text. It parses the incoming
        /// header, fills each missing or invalid part with a default, notes every change in
        /// messages, and signs the result with the chosen developer's secret.
        /// </summary>
        private AuthorizationHeader CreateSampleAuthorizationHeader(MasterConfig config, IRequest req)
        {
            // The first configured developer is the fallback account; with none configured, a
            // placeholder key and secret are used so that a sample can still be signed.
            var developerConfig = config.Developers.DeveloperConfigs.FirstOrDefault();
            var messages = new StringBuilder();
            if (developerConfig == null)
            {
                developerConfig = new DeveloperConfig
                {
                    DeveloperKey = "SAMPLE-DEVELOPER-KEY",
                    DeveloperSecret = "SAMPLE-DEVELOPER-SECRET"
                };
                messages.AppendLine($"Missing developer accounts in the triPOS.config. Creating fake developer account for sample. DeveloperKey: {developerConfig.DeveloperKey} , DeveloperSecret: {developerConfig.DeveloperSecret}.");
            }

            // GetValues returns null for an absent header, hence the null-conditional;
            // authorization can then reach the AuthorizationHeader parser as null.
            string authorization = req.Headers.GetValues("tp-authorization")?.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(authorization))
            {
                messages.AppendLine("Header missing: tp-authorization.");
            }

            var authParts = new AuthorizationHeader(authorization);

            // Any version other than 1.0 (compared case-insensitively) is replaced with 1.0.
            if (string.IsNullOrWhiteSpace(authParts.Version) || !authParts.Version.Equals("1.0", StringComparison.OrdinalIgnoreCase))
            {
                messages.AppendLine("Invalid version. Setting version to '1.0'.");
                authParts.Version = "1.0";
            }

            if (string.IsNullOrWhiteSpace(authParts.Credential))
            {
                messages.AppendLine($"Credential missing. Setting to '{developerConfig.DeveloperKey}'.");
                authParts.Credential = developerConfig.DeveloperKey;
            }

            // A credential that matches no configured developer key is swapped for the fallback
            // account's key, so the sample is signed with a key and secret that the config or the
            // placeholder supplies.
            var developerFromHeader = config.Developers.DeveloperConfigs.FirstOrDefault(d =>
                d.DeveloperKey.Equals(authParts.Credential, StringComparison.OrdinalIgnoreCase));

            if (developerFromHeader == null)
            {
                developerFromHeader = developerConfig;
                authParts.Credential = developerFromHeader.DeveloperKey;
            }

            // A fresh GUID nonce is made on each call, so the sample differs between requests
            // unless the client sends its own nonce.
            if (string.IsNullOrWhiteSpace(authParts.Nonce))
            {
                authParts.Nonce = Guid.NewGuid().ToString();
                messages.AppendLine($"Nonce missing. Setting to '{authParts.Nonce}'. Value will change with each request unless set in authorization headers.");
            }

            string reason;
            // The reason from the algorithm check is logged in both branches; an invalid algorithm
            // is replaced with TP-HMAC-SHA256.
            if (!HeaderSigningUtility.IsValidTpAlgorithm(authParts.Algorithm, out reason))
            {
                messages.AppendLine(reason);
                messages.AppendLine("Setting algorithm to: tp-hmac-sha256");
                authParts.Algorithm = "TP-HMAC-SHA256";
            }
            else
            {
                messages.AppendLine(reason);
            }

            // An unparseable date is replaced by the current UTC time in round-trip O format. A
            // gap beyond 5 minutes either way only adds a stale note, and the sample is still
            // built with that date.
            int maximumAllowableMinutes = 5;
            DateTime requestTimeUtc;
            if (!DateTime.TryParse(authParts.RequestDate, out requestTimeUtc))
            {
                messages.AppendLine("Invalid RequestDate supplied");
                requestTimeUtc = DateTime.UtcNow;
                authParts.RequestDate = requestTimeUtc.ToString("O");
            }
            var elapsedSinceRequest = DateTime.Now - requestTimeUtc;

            if (Math.Abs(elapsedSinceRequest.TotalMinutes) > maximumAllowableMinutes)
            {
                messages.AppendLine($"Request is stale. Requests must be within {maximumAllowableMinutes} minutes of server time. Current server time (UTC): {DateTime.UtcNow}. Update RequestDate to {DateTime.UtcNow.ToString("O")} in order to make a valid date.");
            }

            // The sample is signed over this request's actual body, URI, upper-cased verb and
            // headers, with the signed-headers list taken from the incoming header.
            var body = req.GetRawBody();
            var developerKey = developerFromHeader.DeveloperKey;
            var secret = developerFromHeader.DeveloperSecret;
            var requestUri = new Uri(req.AbsoluteUri);
            var method = req.Verb.ToUpper();
            var requestHeaders = req.Headers;

            var header = HeaderSigningUtility.Create(requestHeaders, requestUri, body,
                method, authParts.Version, authParts.Algorithm,
                authParts.Nonce, authParts.RequestDate, developerKey, secret, authParts.SignedHeaders, true);

            messages.AppendLine();
            // The notes gathered here are placed before the signing logs that Create produced.
            header.SigningLogs = messages + header.SigningLogs ?? messages.ToString();
            return header;
        }
    }
}
