/*
 * Has two values. Unknown is 0 and is the default, and V1 is 1.
 */
namespace TriPos.Shared.Common
{
    public enum ApiVersion
    {
        Unknown,
        V1,
    }
}
