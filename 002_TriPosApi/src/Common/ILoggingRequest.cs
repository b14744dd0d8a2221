/*
 * Lets a request state whether log output comes back with its response.
 */
namespace TriPos.Api.Common
{
    public interface ILoggingRequest
    {
        bool ReturnLogs { get; }
    }
}
