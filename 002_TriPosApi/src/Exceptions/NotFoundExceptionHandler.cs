/*
 * Exception handler that selects its status through the base not-found helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class NotFoundExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToNotFound(response);
        }
    }
}
