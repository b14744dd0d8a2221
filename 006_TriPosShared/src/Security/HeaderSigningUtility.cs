using System;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TriPos.Shared.Security
{
    /// <summary>
    /// Signs a request for the tp-authorization header.
    /// The canonical request is the method, the path, the query, one "name:value" line per signed
    /// header (names lower case, in the order given), the signed header names and the hex SHA-256 of
    /// the body, one per line. The string to sign is the algorithm, the request date, the
    /// credential, the nonce and the hex SHA-256 of the canonical request, one per line. The
    /// signature is the hex HMAC of that string, keyed with the developer secret.
    /// </summary>
    public static class HeaderSigningUtility
    {
        private static readonly string[] ValidAlgorithms = { "TP-HMAC-SHA1", "TP-HMAC-SHA256", "TP-HMAC-SHA384", "TP-HMAC-SHA512" };

        /// <summary>
        /// True when the algorithm is one of the TP-HMAC algorithms (ignoring case); reason tells why.
        /// </summary>
        public static bool IsValidTpAlgorithm(string algorithm, out string reason)
        {
            if (string.IsNullOrWhiteSpace(algorithm))
            {
                reason = "Algorithm missing.";
                return false;
            }

            if (!ValidAlgorithms.Contains(algorithm.Trim(), StringComparer.OrdinalIgnoreCase))
            {
                reason = $"Invalid algorithm '{algorithm}'. Valid algorithms: {string.Join(", ", ValidAlgorithms)}.";
                return false;
            }

            reason = $"Algorithm '{algorithm}' is valid.";
            return true;
        }

        /// <summary>
        /// Builds the header for the request, with its signature. With writeSigningLogs the steps
        /// go into SigningLogs.
        /// </summary>
        public static AuthorizationHeader Create(
            NameValueCollection requestHeaders,
            Uri requestUri,
            string body,
            string method,
            string version,
            string algorithm,
            string nonce,
            string requestDate,
            string developerKey,
            string developerSecret,
            string signedHeaders,
            bool writeSigningLogs)
        {
            var logs = new StringBuilder();
            var headerNames = (signedHeaders ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(h => h.Trim().ToLowerInvariant())
                .ToArray();

            var canonicalRequest = new StringBuilder();
            canonicalRequest.Append(method ?? string.Empty).Append('\n');
            canonicalRequest.Append(requestUri?.AbsolutePath ?? string.Empty).Append('\n');
            canonicalRequest.Append((requestUri?.Query ?? string.Empty).TrimStart('?')).Append('\n');
            foreach (var name in headerNames)
            {
                var value = requestHeaders?[name] ?? string.Empty;
                canonicalRequest.Append(name).Append(':').Append(value.Trim()).Append('\n');
            }

            canonicalRequest.Append(string.Join(";", headerNames)).Append('\n');
            canonicalRequest.Append(Hex(Sha256(body ?? string.Empty)));

            var stringToSign = string.Join("\n",
                (algorithm ?? string.Empty).ToUpperInvariant(),
                requestDate ?? string.Empty,
                developerKey ?? string.Empty,
                nonce ?? string.Empty,
                Hex(Sha256(canonicalRequest.ToString())));

            string signature;
            using (var hmac = CreateHmac(algorithm, Encoding.UTF8.GetBytes(developerSecret ?? string.Empty)))
            {
                signature = Hex(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            }

            if (writeSigningLogs)
            {
                logs.AppendLine("Canonical request:");
                logs.AppendLine(canonicalRequest.ToString());
                logs.AppendLine("String to sign:");
                logs.AppendLine(stringToSign);
                logs.AppendLine("Signature: " + signature);
            }

            return new AuthorizationHeader
            {
                Version = version,
                Algorithm = algorithm,
                Credential = developerKey,
                SignedHeaders = string.Join(";", headerNames),
                Nonce = nonce,
                RequestDate = requestDate,
                Signature = signature,
                SigningLogs = logs.ToString()
            };
        }

        private static HMAC CreateHmac(string algorithm, byte[] key)
        {
            switch ((algorithm ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "TP-HMAC-SHA1":
                    return new HMACSHA1(key);
                case "TP-HMAC-SHA384":
                    return new HMACSHA384(key);
                case "TP-HMAC-SHA512":
                    return new HMACSHA512(key);
                default:
                    return new HMACSHA256(key);
            }
        }

        private static byte[] Sha256(string text)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        private static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
