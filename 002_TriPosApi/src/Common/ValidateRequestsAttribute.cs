/*
 * Request filter that checks DTOs implementing IValidatable. When GetValidationErrors reports any
 * errors, it ends the request with a 401 whose body lists each error, serialized as XML or JSON.
 */
using System.Linq;

using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Web;

using TriPos.Api.ServiceModels;

namespace TriPos.Api.Common
{
    public class ValidateRequestsAttribute : RequestFilterAttribute, IHasRequestFilter
    {
        public override void Execute(IRequest req, IResponse res, object requestDto)
        {
            if (!(requestDto is IValidatable validatableRequest))
            {
                return;
            }

            var response = new ApiResponse();
            var contentType = req.ContentType;
            var errors = validatableRequest.GetValidationErrors();

            // A null or empty error list lets the request continue untouched.
            if (errors == null || !errors.Any())
            {
                return;
            }

            foreach (var error in errors)
            {
                response.AddError(error, string.Empty);
            }

            res.Dto = response;
            res.StatusCode = 401;
            res.StatusDescription = "Invalid field values.";
            res.ContentType = "text/plain";
            res.AddHeader("WWW-Authenticate",
                $"{string.Empty} realm=\"custom api\"");
            var contents = "Invalid field values.";
            try
            {
                // Unlike HeaderValidationAttribute, this test is a case-sensitive substring match,
                // so application/xml; charset=utf-8 still selects XML. Returning here still runs
                // the finally block, which writes and closes the response.
                if (!string.IsNullOrEmpty(contentType) && contentType.Contains("application/xml"))
                {
                    res.ContentType = "application/xml";
                    contents = XmlSerializer.SerializeToString(response);
                    return;
                }
                res.ContentType = "application/json";
                
                contents = JsonSerializer.SerializeToString(response);
            }
            finally
            {
                res.Write(contents);
                res.Close();
            }
        }
    }
}
