namespace TriPos.Api.Exceptions
{
    using System;
    using ServiceStack;
    using ServiceStack.Web;
    using TriPos.Shared.Utilities;

    /// <summary>
    /// The type that represents the default Uncaught Exception Handler.
    /// </summary>
    public class DefaultUncaughtExceptionHandler : ExceptionHandler
    {
        /// <summary>
        /// Transforms a exception into an <see cref="ErrorResponse"/> and sets the content mime type and response status code depending based on the Accept header value and/or the request content-type
        /// and sets the http response content.
        /// </summary>
        /// <param name="httpRequest">The http request</param>
        /// <param name="httpResponse">The http response</param>
        /// <param name="exception">The exception</param>
        public virtual void HandleException(IRequest httpRequest, IResponse httpResponse, Exception exception)
        {
            // Steps run in order: build the body, log it, pick the content type, set the status,
            // copy the request id header, then write and end the request.
            var errorResponse = new ErrorResponse();
            errorResponse.PopulateWithExceptionDetails(exception);
            // The returned value is discarded, so an override must change the passed object in
            // place to have any effect.
            ModifyErrorResponse(errorResponse, exception);
            LogErrorMessageWithExceptionResponseContent(errorResponse, "Uncaught Exception Handler");
            SetResponseContentTypeFromAcceptHeaderValueOrRequestContentType(httpRequest);
            // The status is set on the request's response, while the header and body are written
            // to httpResponse; both are expected to be the same response.
            SetResponseStatusCode(httpRequest.Response);

            // The request id is echoed back so the client can match the error to its request; a
            // missing header passes on whatever GetHeader returns.
            var clientAppTransactionId = httpRequest.GetHeader("tp-request-id");

            httpResponse.AddHeader("tp-request-id", clientAppTransactionId);

            WriteResponseContentToHttpResponseAndEndRequest(httpResponse, errorResponse);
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

        /// <summary>
        /// This method enables subclasses to modify the ErrorResponse that gets serialized and returned
        /// </summary>
        /// <param name="errorResponse">The errorResponse.</param>
        /// <param name="exception">The exception.</param>
        /// <returns>the modified ErrorResponse</returns>
        protected virtual ErrorResponse ModifyErrorResponse(ErrorResponse errorResponse, Exception exception)
        {
            return errorResponse;
        }

        /// <summary>
        /// Writes the error response to the http response with the matching content type and ends the request.
        /// </summary>
        /// <param name="httpResponse">The http response</param>
        /// <param name="errorResponse">The error response</param>
        protected void WriteResponseContentToHttpResponseAndEndRequest(IResponse httpResponse, ErrorResponse errorResponse)
        {
            // In the cloud the body is always JSON; otherwise XML is used only when the content
            // type chosen earlier is exactly "application/xml", and anything else falls back to
            // JSON.
            string mimeContentType;

            // set content-type for ErrorResponse serialization
            if (EnvironmentUtility.IsCloud())
            {
                mimeContentType = "application/json";
            }
            else
            {
                mimeContentType =  httpResponse.ContentType == "application/xml" ? "application/xml" : "application/json";
            }

            httpResponse.AddHeader("Content-Type", mimeContentType);
            httpResponse.WriteToResponse(errorResponse, mimeContentType);
            // Ending the request stops any further pipeline processing from writing to the
            // response.
            httpResponse.EndRequest();
        }
    }
}
