/*
 * Internal service exception handler whose status override uses the base not-allowed helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    class MethodNotAllowedDefaultExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToNotAllow(response);
        }
    }
}
