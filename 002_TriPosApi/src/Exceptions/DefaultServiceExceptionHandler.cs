namespace TriPos.Api.Exceptions
{
    using System;
    using ServiceStack;
    using ServiceStack.Web;

    /// <summary>
    /// The type that represents the default Service Exception Handler.
    /// </summary>
    public class DefaultServiceExceptionHandler : ExceptionHandler
    {
        /// <summary>
        /// Transforms a exception into an <see cref="ErrorResponse"/> and sets the content mime type and response status code depending based on the Accept header value and/or the request content-type.
        /// </summary>
        /// <param name="httpRequest">The http request</param>
        /// <param name="exception">The exception</param>
        /// <returns>the error response</returns>
        public virtual ErrorResponse HandleException(IRequest httpRequest, Exception exception)
        {
            // Unlike the uncaught handler, this returns the body for the framework to serialize
            // instead of writing it.
            var errorResponse = new ErrorResponse();
            errorResponse.PopulateWithExceptionDetails(exception);
            this.LogErrorMessageWithExceptionResponseContent(errorResponse, "Service Exception Handler");
            this.SetResponseContentTypeFromAcceptHeaderValueOrRequestContentType(httpRequest);
            // The status is set through the virtual hook, so subclasses change only the code and
            // keep the same body.
            this.SetResponseStatusCode(httpRequest.Response);
            return errorResponse;
        }

        /// <summary>
        /// Sets the response to have a status code of InternalServerError by default
        /// </summary>
        /// <param name="response"></param>
        protected virtual void SetResponseStatusCode(IResponse response)
        {
            // Subclasses override this to choose a different status; 500 applies when none does.
            this.SetResponseStatusCodeToInternalServerError(response);
        }
    }
}
