/*
 * Default is 0 and the only unset value; the other members are fixed at 1 to 3.
 */
namespace TriPos.Shared.Common
{
    public enum SecurityCodeNotPresentReason
    {
        Default,
        Provided = 1,
        NotProvided = 2,
        Illegible = 3
    }
}
