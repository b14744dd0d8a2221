/*
 * Exception handler that routes the response status through the base internal-server-error helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class StoredMessageContentIsBlankExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToInternalServerError(response);
        }
    }
}
