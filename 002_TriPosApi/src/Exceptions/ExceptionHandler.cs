namespace TriPos.Api.Exceptions
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Xml.Serialization;
    using ServiceStack;
    using ServiceStack.Web;
    using TriPos.Shared.Logging;

    /// <summary>
    /// The type that represents a base class for all exception handlers.
    /// </summary>
    public class ExceptionHandler
    {
        /// <summary>
        /// This method logs the error message along with the exception response content.
        /// </summary>
        /// <param name="errorResponse">The errorResponse.</param>
        /// <param name="typeOfServiceStackExceptionHandler">The typeOfServiceStackExceptionHandler.</param>
        public void LogErrorMessageWithExceptionResponseContent(ErrorResponse errorResponse, string typeOfServiceStackExceptionHandler)
        {
            // The handler label tells service and uncaught paths apart in the log.
            Log.Error($"[{typeOfServiceStackExceptionHandler}] Error error occured. " +
                $"Exception type: {errorResponse.ExceptionType}, " +
                $"Exception message: {errorResponse.ExceptionMessage}");
        }

        /// <summary>
        /// Sets the response status code to be <see cref="HttpStatusCode.InternalServerError"/>.
        /// </summary>
        /// <param name="httpResponse">The http response.</param>
        public void SetResponseStatusCodeToInternalServerError(IResponse httpResponse)
        {
            httpResponse.StatusCode = (int)HttpStatusCode.InternalServerError;
        }

        /// <summary>
        /// Sets the response status code to be <see cref="HttpStatusCode.NotFound"/>.
        /// </summary>
        /// <param name="httpResponse">The http response.</param>
        public void SetResponseStatusCodeToNotFound(IResponse httpResponse)
        {
            httpResponse.StatusCode = (int)HttpStatusCode.NotFound;
        }

        /// <summary>
        /// Sets the response status code to be <see cref="HttpStatusCode.BadRequest"/>.
        /// </summary>
        /// <param name="httpResponse">The http response.</param>
        public void SetResponseStatusCodeToBadRequest(IResponse httpResponse)
        {
            httpResponse.StatusCode = (int)HttpStatusCode.BadRequest;
        }

        /// <summary>
        /// Sets the response status code to be <see cref="HttpStatusCode.MethodNotAllowed"/>.
        /// </summary>
        /// <param name="httpResponse">The http response.</param>
        public void SetResponseStatusCodeToNotAllow(IResponse httpResponse)
        {
            httpResponse.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
        }

        /// <summary>
        /// Sets the response status code to be <see cref="HttpStatusCode.Forbidden"/>.
        /// </summary>
        /// <param name="httpResponse">The http response.</param>
        public void SetResponseStatusCodeToForbidden(IResponse httpResponse)
        {
            httpResponse.StatusCode = (int)HttpStatusCode.Forbidden;
        }

        /// <summary>
        /// Sets the response status code to be <see cref="HttpStatusCode.Unauthorized"/>.
        /// </summary>
        /// <param name="httpResponse">The http response.</param>
        public void SetResponseStatusCodeToUnauthorized(IResponse httpResponse)
        {
            httpResponse.StatusCode = (int)HttpStatusCode.Unauthorized;
        }

        /// <summary>
        /// Sets the response status code to be <see cref="HttpStatusCode.ExpectationFailed"/>.
        /// </summary>
        /// <param name="httpResponse">The http response.</param>
        public void SetResponseStatusCodeToExpectationFailed(IResponse httpResponse)
        {
            httpResponse.StatusCode = (int)HttpStatusCode.ExpectationFailed;
        }

        /// <summary>
        /// Sets the content type from the accept header value or request content-type
        /// </summary>
        /// <param name="httpRequest">The httpRequest.</param>
        public void SetResponseContentTypeFromAcceptHeaderValueOrRequestContentType(IRequest httpRequest)
        {
            // Precedence is the first Accept value, then the request Content-Type, then JSON.
            var acceptHeaderValue = this.GetAcceptHeaderValue(httpRequest);
            var typeOfRequestContent = this.GetTypeOfRequestContent(httpRequest);

            if (!string.IsNullOrWhiteSpace(acceptHeaderValue))
            {
                // The value is used as sent, so "text/html;q=0.9" would be copied together with
                // its parameters.
                httpRequest.Response.ContentType = acceptHeaderValue;
            }
            else if (!string.IsNullOrWhiteSpace(typeOfRequestContent))
            {
                httpRequest.Response.ContentType = typeOfRequestContent;
            }
            else
            {
                httpRequest.Response.ContentType = "application/json";
            }
        }

        /// <summary>
        /// Gets the first Accept Header Value, or null when the header is missing or accepts all types.
        /// </summary>
        /// <returns></returns>
        private string GetAcceptHeaderValue(IRequest httpRequest)
        {
            var acceptHeaderValues = httpRequest.Headers.Get(HttpHeaders.Accept);

            if (string.IsNullOrWhiteSpace(acceptHeaderValues) || acceptHeaderValues.Equals("*/*"))
            {
                return null;
            }

            var firstAcceptHeaderValue = this.GetFirstAcceptHeaderValue(acceptHeaderValues);

            return firstAcceptHeaderValue;
        }

        /// <summary>
        /// Gets the first accept header value from the accept header values
        /// </summary>
        /// <param name="acceptHeaderValues"></param>
        /// <returns></returns>
        private string GetFirstAcceptHeaderValue(string acceptHeaderValues)
        {
            // Splitting on commas without trimming: "application/xml, application/json" gives
            // "application/xml", while a leading space would be kept.
            return acceptHeaderValues.Split(',')[0];
        }

        /// <summary>
        /// Gets the request content type if it is valid, otherwise null
        /// </summary>
        /// <returns></returns>
        private string GetTypeOfRequestContent(IRequest httpRequest)
        {
            // Blank or whitespace content types are reported as null so the caller falls through
            // to JSON.
            if (string.IsNullOrWhiteSpace(httpRequest.ContentType))
            {
                return null;
            }

            return httpRequest.ContentType;
        }
    }
}
