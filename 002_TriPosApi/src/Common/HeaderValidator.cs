/*
 * Authenticates a request from its tp-authorization header. The header is parsed into parts, and
 * Version and Credential must be present. Account headers are refused over an insecure connection,
 * and the Credential must match a configured developer key. Unless test mode is on and no
 * Signature is given, the request date must also be within five minutes of server time, the nonce
 * must be unused, and a signature recomputed from the request must match. Test mode gives detailed
 * messages, while outside it most failures only say "Invalid credentials."
 */
using System;
using System.Linq;
using System.Runtime.Caching;
using System.Security;
using System.Text;
using ServiceStack.Web;
using TriPos.Api.Exceptions;
using TriPos.Shared;
using TriPos.Shared.Configuration;
using TriPos.Shared.Security;
using TriPos.Shared.Utilities;

namespace TriPos.Api.Common
{
    public class HeaderValidator : IHeaderValidator
    {
        public void ValidateRequest(bool isTestMode, MasterConfig config, IRequest req)
        {
            // Only the first tp-authorization value is read; a missing header yields null, which
            // the whitespace check rejects.
            var authorizationHeader = req.Headers.GetValues("tp-authorization")?.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(authorizationHeader))
            {
                throw new SecurityException("Header missing: tp-authorization.");
            }

            var authParts = new AuthorizationHeader(authorizationHeader);
            if (string.IsNullOrWhiteSpace(authParts.Version))
            {
                throw new SecurityException("authorization missing part: Version.");
            }

            if (string.IsNullOrWhiteSpace(authParts.Credential))
            {
                throw new SecurityException("authorization missing part: Credential.");
            }

            //validate headers are coming over a secure connection
            bool isRequestSecure = IsRequestSecureCheck(req);

            // Account headers must not be sent over an insecure connection.
            if (!isRequestSecure && HasSensativeHeaders(req, isTestMode))
            {
                throw new SecurityException("this connection is not secure");
            }

            // The version check ignores case, so "1.0" is the only accepted version.
            if (!authParts.Version.Equals("1.0", StringComparison.OrdinalIgnoreCase))
            {
                throw new SecurityException("Unknown authorization version");
            }

            // The developer lookup ignores case; outside test mode an unknown key gets the same
            // generic message as other failures.
            var currentDev = GetCurrentDeveloper(config, authParts.Credential);

            if (currentDev is null)
            {
                if (isTestMode)
                {
                    throw new SecurityException("Invalid developer account");
                }

                throw new SecurityException("Invalid credentials.");
            }

            // Date, replay and signature checks run when a Signature is supplied or test mode is
            // off; in test mode without a Signature the request is accepted after the developer
            // lookup.
            if (!string.IsNullOrWhiteSpace(authParts.Signature) || !isTestMode)
            {
                const int maxRequestAgeInMinutes = 5;

                if (!DateTime.TryParse(authParts.RequestDate, out var requestDate))
                {
                    if (isTestMode)
                    {
                        throw new SecurityException("Could not parse the RequestDate. Make sure the date time is in ISO 8601 format.");
                    }

                    throw new SecurityException("Invalid credentials.");
                }

                // The age is local now minus the parsed date, and Math.Abs rejects both
                // directions: a date 6 minutes ahead gives -6, whose absolute value 6 exceeds 5.
                var requestAge = DateTime.Now - requestDate;

                if (Math.Abs(requestAge.TotalMinutes) > maxRequestAgeInMinutes)
                {
                    if (isTestMode)
                    {
                        throw new SecurityException("Request is stale. Requests must be within five minutes of server time. Current server time (UTC): " + DateTime.UtcNow.ToString());
                    }

                    throw new SecurityException("Invalid credentials.");
                }

                // Nonces are remembered for twice the freshness window, covering dates up to 5 minutes
                // in the future, so a replay inside the window is rejected. The cache is per process.
                var cache = MemoryCache.Default;
                var key = "tpn_" + authParts.Nonce;

                // This early lookup rejects a known nonce before the body is read and the
                // signature is computed.
                if (cache[key] != null)
                {
                    if (isTestMode)
                    {
                        throw new SecurityException("Nonce has already been used. Requests cannot be replayed. Please generate a new nonce and signature.");
                    }

                    throw new SecurityException("Invalid credentials.");
                }

                var requestBody = req.GetRawBody();

                // The expected signature is built from the headers, absolute URI, raw body and
                // upper-cased verb, plus the client's own Version, Algorithm, Nonce, RequestDate
                // and SignedHeaders list, with the developer's key and secret.
                var tpAuthSignature = HeaderSigningUtility.Create(
                    req.Headers,
                    new Uri(req.AbsoluteUri),
                    requestBody,
                    req.Verb.ToUpper(),
                    authParts.Version,
                    authParts.Algorithm,
                    authParts.Nonce,
                    authParts.RequestDate,
                    currentDev.DeveloperKey,
                    currentDev.DeveloperSecret,
                    authParts.SignedHeaders,
                    false);

                if (authParts.Signature != tpAuthSignature.Signature)
                {
                    if (isTestMode)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Invalid signature.");
                        sb.AppendLine("TEST MODE HELP: You do not need to include a 'Signature' in test mode, only a 'Version' and a 'Credential' is required in the tp-authorization header.");
                        sb.AppendLine($"A valid signature value for a content body of length [{requestBody.Length}] would have been: {tpAuthSignature.Signature}.");
                        sb.AppendLine($"tp-authorization: {tpAuthSignature}");
                        // The message is captured before the signing logs are appended, so the
                        // exception carries a short message and a longer detail text.
                        var errorCustomMessage = sb.ToString();

                        sb.AppendLine("Signing Logs:");
                        sb.Append(tpAuthSignature.SigningLogs);
                        throw new VerboseSecurityException(errorCustomMessage, sb.ToString());
                    }

                    throw new SecurityException("Invalid credentials.");
                }

                // The nonce is stored only after the signature matches, for ten minutes. Add
                // returns false if another request stored the same key after the earlier lookup,
                // so a concurrent duplicate is rejected too.
                if (!cache.Add(key, DateTime.UtcNow, DateTimeOffset.Now.AddMinutes(2 * maxRequestAgeInMinutes)))
                {
                    if (isTestMode)
                    {
                        throw new SecurityException("Nonce has already been used. Requests cannot be replayed. Please generate a new nonce and signature.");
                    }

                    throw new SecurityException("Invalid credentials.");
                }
            }
        }

        /// <summary>
        /// Check if the request is from a secure connection
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private bool IsRequestSecureCheck(IRequest req)
        {
            // Cloud hosting, a secure connection or a local request each count as secure.
            if (EnvironmentUtility.IsCloud() || req.IsSecureConnection || req.IsLocal)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if the request carries account headers.
        /// </summary>
        /// <param name="req"></param>
        /// <param name="isTestMode"></param>
        /// <returns></returns>
        private bool HasSensativeHeaders(IRequest req, bool isTestMode)
        {
            // True only when at least one of the three account headers has a value and integration
            // test mode is off.
            return (
                    !string.IsNullOrWhiteSpace(req.Headers["tp-express-acceptor-id"]) ||
                    !string.IsNullOrWhiteSpace(req.Headers["tp-express-account-id"]) ||
                    !string.IsNullOrWhiteSpace(req.Headers["tp-express-account-token"])
                ) &&
                !EnvironmentUtility.IsIntegrationTestMode();

        }

        /// <summary>
        /// Case insensitive comparison for DeveloperKey
        /// </summary>
        /// <param name="config"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        private DeveloperConfig GetCurrentDeveloper(MasterConfig config, string credential)
        {
            // Returns null when no developer key matches.
            return config.Developers.DeveloperConfigs.FirstOrDefault(d => d.DeveloperKey.Equals(credential, StringComparison.OrdinalIgnoreCase));
        }
    }
}
