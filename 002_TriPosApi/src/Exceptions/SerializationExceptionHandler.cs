/*
 * Handler for uncaught serialization errors that rewrites the error text from request-binding
 * errors and routes the status through the bad-request helper.
 */
using ServiceStack;
using ServiceStack.Serialization;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Resources;

namespace TriPos.Api.Exceptions
{
    public class SerializationExceptionHandler : DefaultUncaughtExceptionHandler
    {
        protected override ErrorResponse ModifyErrorResponse(ErrorResponse errorResponse, Exception exception)
        {
            var messages = new List<string>();

            // Binding errors are read from the "errors" key of exception.Data. Any value there
            // that is not a List<RequestBindingError> is ignored by the as cast.
            if (exception.Data.Contains("errors") && exception.Data.Count > 0)
            {
                var errors = exception.Data["errors"] as List<RequestBindingError>;
                if (errors != null && errors.Any())
                {
                    // An error with value "abc" on Amount becomes "'abc' is an invalid value for
                    // Amount". Several messages are joined with a bare comma.
                    messages = errors.Select(e => "'" + e.PropertyValueString + "' is an invalid value for " + e.PropertyName).ToList();
                }
            }

            // With no usable binding errors, the shared resource text is used instead.
            errorResponse.ExceptionMessage = messages != null && messages.Any() ? string.Join(",", messages) : ExceptionMessages.SerializationExceptionMessage;
            return errorResponse;
        }

        protected override void SetResponseStatusCode(IResponse response)
        {
            SetResponseStatusCodeToBadRequest(response);
        }
    }
}
