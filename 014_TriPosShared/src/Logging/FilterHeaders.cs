/*
 * Masks the express account token header, name and value alike, in a raw header string before it
 * is logged.
 */
using System;

namespace TriPos.Shared.Logging
{
    public class FilterHeaders
    {
        public static string FilterHeader(string headerStr)
        {
            var regex = new System.Text.RegularExpressions.Regex("tp-express-account-token:\\s*\\w+\\s*",
                System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // For "tp-express-account-token: abc\r\nHost: x" the trailing \s* also swallows the
            // line break, giving "••••••Host: x".
            return regex.Replace(headerStr, "••••••");
        }
    }
}
