namespace TriPos.Api.Exceptions
{
    using System;
    using ServiceStack.Web;

    /// <summary>
    /// The type that represent a feature not supported exception for an invalid service operation request.
    /// </summary>
    public class FeatureNotSupportedExceptionHandler : DefaultServiceExceptionHandler
    {
        /// <summary>
        /// Transforms a exception into an <see cref="ErrorResponse"/> and sets the content mime type and response status code depending based on the Accept header value and/or the request content-type.
        /// </summary>
        /// <param name="httpRequest">The http request</param>
        /// <param name="exception">The exception</param>
        /// <returns>the error response</returns>
        public override ErrorResponse HandleException(IRequest httpRequest, Exception exception)
        {
            // Rewrapping makes the body report FeatureNotSupportedException as exceptionType while
            // keeping the original message.
            var featureNotSupportedException = new FeatureNotSupportedException(exception.Message);
            return base.HandleException(httpRequest, featureNotSupportedException);
        }

        /// <summary>
        /// Sets the response to have a status code of Forbidden
        /// </summary>
        /// <param name="response"></param>
        protected override void SetResponseStatusCode(IResponse response)
        {
            // Replies with 403 Forbidden instead of the base 500.
            this.SetResponseStatusCodeToForbidden(response);
        }
    }
}
