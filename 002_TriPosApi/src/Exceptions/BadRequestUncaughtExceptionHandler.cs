namespace TriPos.Api.Exceptions
{
    using ServiceStack.Web;

    /// <summary>
    /// The type that represents the exception handler for a Bad Request
    /// </summary>
    public class BadRequestUncaughtExceptionHandler : DefaultUncaughtExceptionHandler
    {
        /// <summary>
        /// Sets the response to have a status code of BadRequest
        /// </summary>
        /// <param name="response"></param>
        protected override void SetResponseStatusCode(IResponse response)
        {
            // Only the status differs from the default uncaught handler; the body, headers and
            // ending of the request are unchanged.
            this.SetResponseStatusCodeToBadRequest(response);
        }
    }
}
