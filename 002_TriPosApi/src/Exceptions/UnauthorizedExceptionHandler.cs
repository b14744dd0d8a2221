/*
 * Exception handler whose status override delegates to the base unauthorized helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class UnauthorizedExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToUnauthorized(response);
        }
    }
}
