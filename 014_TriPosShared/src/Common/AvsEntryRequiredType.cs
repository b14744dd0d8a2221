/*
 * Has three values numbered 0 to 2. Never is zero and is the default.
 */
namespace TriPos.Shared.Common
{
    public enum AvsEntryRequiredType
    {
        Never,
        Keyed,
        Always
    }
}
