/*
 * Exception handler that only overrides status selection, delegating to the base forbidden helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class ForbiddenExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToForbidden(response);
        }
    }
}
