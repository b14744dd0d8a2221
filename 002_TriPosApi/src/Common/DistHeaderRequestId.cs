using System;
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
    public class DistHeaderRequestId : IHeaderRequestId
    {
        /// <summary>
        /// Gets the request id from request header or from the nonce.  Used by logging in several places.
        /// </summary>
        /// <param name="webRequest"></param>
        /// <returns></returns>
        public string  GetRequestIdFromRequest(IRequest webRequest)
        {
            var requestId = webRequest.Headers.Get("tp-request-id");

            if (requestId != null)
            {
                return requestId;
            }

            //This is not recommended as in the future a single authorization header
            //may be shared by multiples request. Also request due to timeouts
            Log.Warn("The tp-request-id header was not found. " +
                  "It is highly recommened to supply a unique tp-request-id header with each request. " +
                  "The tp-request-id header should be a UUID/GUID that contains 32 hex digits with 4 dashes (xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx).");

            var nonce = GetNonceFromRequestHeader(webRequest);

            // The nonce is reused as the request id only when it is a GUID; otherwise a new GUID
            // is made, so ids do not repeat across calls.
            if (nonce.IsGuid())
            {
                return nonce;
            }

            return Guid.NewGuid().ToString();
        }
            

        private string GetNonceFromRequestHeader(IRequest webRequest)
        {
            // If the authorization header is missing, this relies on AuthorizationHeader accepting
            // null.
            var tpAuth = webRequest.Headers.Get("tp-authorization");
            var authHeader = new AuthorizationHeader(tpAuth);

            return authHeader.Nonce;

        }

        /// <summary>
        /// Do nothing in Dist
        /// </summary>
        /// <param name="requestId"></param>
        public void CheckNullOrEmptyRequestId(string requestId)
        {
            //No op
        }
    }
}
