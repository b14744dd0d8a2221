/*
 * Exception handler whose one override routes the status through the base expectation-failed
 * helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class CardholderExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToExpectationFailed(response);
        }
    }
}
