/*
 * Exception handler for the field-count case, routing the status through the base bad-request
 * helper.
 */
using ServiceStack.Web;

namespace TriPos.Api.Exceptions
{
    public class HealthcareFieldsCountExceedExceptionHandler : DefaultServiceExceptionHandler
    {
        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToBadRequest(response);
        }
    }
}
