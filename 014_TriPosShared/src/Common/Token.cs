/*
 * A plain holder pairing a token identifier string with an integer provider number.
 */
namespace TriPos.Shared.Common
{
    public class Token
    {
        public string TokenID { get; set; }

        public int TokenProvider { get; set; }
    }
}
