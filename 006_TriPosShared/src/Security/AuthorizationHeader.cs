using System;
using System.Collections.Generic;
using System.Linq;

namespace TriPos.Shared.Security
{
    /// <summary>
    /// The parts of the tp-authorization header: comma separated Name=Value pairs, e.g.
    /// "Version=1.0, Algorithm=TP-HMAC-SHA256, Credential=key, SignedHeaders=content-type;tp-application-id,
    /// Nonce=..., RequestDate=2020-01-01T00:00:00Z, Signature=...". Names are matched ignoring case;
    /// a null or empty header gives empty parts.
    /// </summary>
    public class AuthorizationHeader
    {
        public AuthorizationHeader()
        {
        }

        public AuthorizationHeader(string authorizationHeader)
        {
            if (string.IsNullOrWhiteSpace(authorizationHeader))
            {
                return;
            }

            var parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in authorizationHeader.Split(','))
            {
                // Only the first '=' separates the name, so Base64 values keep their padding.
                var separator = part.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }

                parts[part.Substring(0, separator).Trim()] = part.Substring(separator + 1).Trim();
            }

            Version = Get(parts, nameof(Version));
            Algorithm = Get(parts, nameof(Algorithm));
            Credential = Get(parts, nameof(Credential));
            SignedHeaders = Get(parts, nameof(SignedHeaders));
            Nonce = Get(parts, nameof(Nonce));
            RequestDate = Get(parts, nameof(RequestDate));
            Signature = Get(parts, nameof(Signature));
        }

        public string Version { get; set; }

        public string Algorithm { get; set; }

        public string Credential { get; set; }

        public string SignedHeaders { get; set; }

        public string Nonce { get; set; }

        public string RequestDate { get; set; }

        public string Signature { get; set; }

        /// <summary>
        /// The steps of the signing, for the test mode help.
        /// </summary>
        public string SigningLogs { get; set; }

        /// <summary>
        /// The header value, with the parts that are set.
        /// </summary>
        public override string ToString()
        {
            var parts = new[]
            {
                new KeyValuePair<string, string>(nameof(Version), Version),
                new KeyValuePair<string, string>(nameof(Algorithm), Algorithm),
                new KeyValuePair<string, string>(nameof(Credential), Credential),
                new KeyValuePair<string, string>(nameof(SignedHeaders), SignedHeaders),
                new KeyValuePair<string, string>(nameof(Nonce), Nonce),
                new KeyValuePair<string, string>(nameof(RequestDate), RequestDate),
                new KeyValuePair<string, string>(nameof(Signature), Signature)
            };

            return string.Join(", ", parts.Where(p => !string.IsNullOrEmpty(p.Value)).Select(p => p.Key + "=" + p.Value));
        }

        private static string Get(IDictionary<string, string> parts, string name)
        {
            return parts.TryGetValue(name, out var value) ? value : null;
        }
    }
}
