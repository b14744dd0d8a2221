/*
 * Uncaught-exception handler variant that sets its status through the base not-allowed helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class MethodNotAllowedExceptionHandler : DefaultUncaughtExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToNotAllow(response);
        }
    }
}
