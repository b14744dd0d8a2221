/*
 * Exception handler that sends every response it handles through the base internal-server-error
 * status helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class InternalServerErrorExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToInternalServerError(response);
        }
    }
}
