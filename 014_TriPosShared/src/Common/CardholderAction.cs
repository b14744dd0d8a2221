/*
 * Has three outcome values numbered 0 to 2. OK is zero and is the default.
 */
namespace TriPos.Shared.Common
{
    public enum CardholderAction
    {
        OK,
        Cancel,
        Timeout
    }
}
