/*
 * Uncaught-exception handler that unwraps a SerializationException inner exception before handing
 * it to the base logic, and sets the status through the bad-request helper.
 */
using ServiceStack.Web;
using System;
using System.Runtime.Serialization;

namespace TriPos.Api.Exceptions
{
    public class WebServiceExceptionHandler : DefaultUncaughtExceptionHandler
    {
        public override void HandleException(IRequest httpRequest, IResponse httpResponse, Exception exception)
        {
            // Only the immediate inner exception is checked. When it is a SerializationException,
            // the base handler receives it instead of the wrapper.
            if (exception.InnerException is SerializationException)
            {
                base.HandleException(httpRequest, httpResponse, exception.InnerException);
                return;
            }

            base.HandleException(httpRequest, httpResponse, exception);
        }

        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToBadRequest(response);
        }
    }
}
