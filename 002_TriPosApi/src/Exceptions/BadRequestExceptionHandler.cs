/*
 * Exception handler whose only override sends the response status through the base class's
 * bad-request helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class BadRequestExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToBadRequest(response);
        }
    }
}
