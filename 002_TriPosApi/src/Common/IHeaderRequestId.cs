/*
 * Extracts the request id from a ServiceStack request and checks it for null or empty.
 */
using ServiceStack;
using ServiceStack.Web;

namespace TriPos.Api.Common
{
    public interface IHeaderRequestId
    {
        string GetRequestIdFromRequest(IRequest webRequest);
        void CheckNullOrEmptyRequestId(string requestId);
    }
}
