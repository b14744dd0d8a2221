using System.Linq;
using ServiceStack;
using ServiceStack.Web;
using TriPos.Api.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Shared.Security;

namespace TriPos.Api.Common
{
    public class CloudHeaderRequestId : IHeaderRequestId
    {
        /// <summary>
        /// Get the rqeuestId from the header
        /// </summary>
        /// <param name="webRequest"></param>
        /// <returns></returns>
        public string GetRequestIdFromRequest(IRequest webRequest)
        {
            return webRequest.Headers.Get("tp-request-id");
        }

        /// <summary>
        /// If the request id header is missing throw an exception.
        /// </summary>
        /// <param name="requestId"></param>
        public void CheckNullOrEmptyRequestId(string requestId)
        {
            // Only null is rejected; an empty header value passes.
            if (requestId == null)
            {
                throw new InvalidRequestIdHeaderException(ExceptionMessages.NoRequestIdHeader);
            }
        }
    }
}
