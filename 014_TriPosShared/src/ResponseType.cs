/*
 * Has eight result values numbered 0 to 7. Success is zero and is the default.
 */
namespace TriPos.Shared
{
    public enum ResponseType
    {
        Success,
        Error,
        PartialSuccess,
        NotFound,
        Common,
        Timeout,
        Failure,
        InvalidOperation
    }
}
