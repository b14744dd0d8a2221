namespace TriPos.Api.Exceptions
{
    using ServiceStack.Web;

    /// <summary>
    /// The type that represents the exception handler for an <see cref="UnsupportedPaymentTypeExceptionHandler"/> that returns a response with a status code of Bad Request.
    /// </summary>
    public class UnsupportedPaymentTypeExceptionHandler : DefaultServiceExceptionHandler
    {
        /// <summary>
        /// Sets the response to have a status code of BadRequest
        /// </summary>
        /// <param name="response"></param>
        protected override void SetResponseStatusCode(IResponse response)
        {
            // The status is fixed by the override alone; the response body is built exactly as in
            // the base service handler.
            this.SetResponseStatusCodeToBadRequest(response);
        }
    }
}
