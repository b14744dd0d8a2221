/*
 * Its only member is EmvTags at 1, so an unset value of 0 matches no name.
 */
namespace TriPos.Shared.Common
{
    public enum UpdateType
    {
        EmvTags = 1,
    }
}
