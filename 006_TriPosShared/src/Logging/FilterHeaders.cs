/*
 * Replaces each tp-express-account-token header in a header string with a fixed mask: the match
 * ignores case and takes the name, the following word characters and any surrounding whitespace.
 */
using System.Text.RegularExpressions;

namespace TriPos.Shared.Logging
{
    public class FilterHeaders
    {
        public static string FilterHeader(string headerStr)
        {
            string filter = "tp-express-account-token:\\s*\\w+\\s*";
            Regex r = new Regex(filter, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return r.Replace(headerStr, "••••••");
        }
    }
}
