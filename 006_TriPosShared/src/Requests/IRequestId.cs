/*
 * Exposes a settable request id held as a string.
 */
namespace TriPos.Shared.Requests
{
    public interface IRequestId
    {
        string RequestId { get; set; }
    }
}
