/*
 * Has three values numbered 0 to 2. Unknown is zero and is the default.
 */
namespace TriPos.Shared.Common
{
    public enum CardTypeDto
    {
        Unknown,
        Financial,
        NonFinancial
    }
}
