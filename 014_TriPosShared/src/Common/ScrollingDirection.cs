/*
 * Up is -1 and Down is 0, so an unset value reads as Down.
 */
namespace TriPos.Shared.Common
{
    public enum ScrollingDirection
    {
        Up = -1,
        Down = 0,
        Insert = 1,
    }
}
