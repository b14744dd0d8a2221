/*
 * Runs before the service for requests to services marked with this attribute. It first picks XML
 * or JSON for the response from the Accept header, or from the Content-Type if Accept does not
 * decide. It then checks that tp-application-id, tp-application-version and tp-application-name
 * are present, plus tp-authorization outside the cloud environment. If any is missing or blank, it
 * writes a 400 response listing every one in the chosen format and closes the response.
 */
using System;
using System.Linq;
using System.Text;
using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Web;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Utilities;

namespace TriPos.Api.Common
{
    public class ApiRequestFilterAttribute : RequestFilterAttribute
    {
        public ApiRequestFilterAttribute()
        {
            // ServiceStack orders attribute filters by Priority, so this value sets where the
            // filter runs relative to the others.
            Priority = 1;
        }

        public override void Execute(IRequest req, IResponse res, object requestDto)
        {
            // determine response type [outside the if because we don't want null content type if not body present]
            string responseContentType;
            var defaultResponseContentType = string.Empty;
            if (req.AcceptTypes != null)
            {
                foreach (var type in req.AcceptTypes)
                {
                    var lct = type.ToLower();
                    if (lct.Contains("xml"))
                    {
                        // text/xml or application/xml or xml+application
                        defaultResponseContentType = "application/xml";
                        break;
                    }
                    if (lct.Contains("json"))
                    {
                        // text/json or application/json or json+application
                        defaultResponseContentType = "application/json";
                        break;
                    }
                }
            }

            // This runs when Accept is absent or names neither format. JSON is the fallback unless
            // the body's Content-Type mentions xml.
            if (string.IsNullOrWhiteSpace(defaultResponseContentType))
            {
                // default to json
                defaultResponseContentType = "application/json";
                //if the content type header is xml then use xml
                if (!string.IsNullOrEmpty(req.ContentType) && req.ContentType.ToLower().Contains("xml"))
                {
                    defaultResponseContentType = "application/xml";
                }
            }

            // Only the exact string application/xml selects XML. Every other outcome becomes JSON
            // with a UTF-8 charset.
            if (defaultResponseContentType == "application/xml")
            {
                responseContentType = "application/xml; charset=utf-8";
            }
            else
            {
                responseContentType = "application/json; charset=utf-8";
            }
            req.ResponseContentType = responseContentType;

            // if no accept types were sent, add the chosen type as the accept header
            if (req.AcceptTypes == null)
            {
                // The bare chosen type, without charset, is added, so code that later reads Accept
                // finds this choice instead of nothing.
                req.Headers.Add("accept", defaultResponseContentType);
            }

            var errorFound = false;
            var errorResponse = new StringBuilder();
            var tpApplicationId = string.Empty;
            var tpApplicationVersion = string.Empty;
            var tpApplicationName = string.Empty;
            var tpAuthrizationToken = string.Empty;

            // Presence is tested case-insensitively over AllKeys. A header that is present but
            // blank still counts as missing in the checks below.
            if (req.Headers.AllKeys.Contains("tp-application-id", System.StringComparer.OrdinalIgnoreCase))
            {
                tpApplicationId = req.Headers["tp-application-id"];
            }
            if (req.Headers.AllKeys.Contains("tp-application-version", System.StringComparer.OrdinalIgnoreCase))
            {
                tpApplicationVersion = req.Headers["tp-application-version"];
            }
            if (req.Headers.AllKeys.Contains("tp-application-name", System.StringComparer.OrdinalIgnoreCase))
            {
                tpApplicationName = req.Headers["tp-application-name"];
            }
            if (req.Headers.AllKeys.Contains("tp-authorization", System.StringComparer.OrdinalIgnoreCase))
            {
                tpAuthrizationToken = req.Headers["tp-authorization"];
            }
            if (string.IsNullOrWhiteSpace(tpApplicationId))
            {
                errorFound = true;
                errorResponse.AppendLine($"Header missing or empty: {"tp-application-id"}");
            }
            if (string.IsNullOrWhiteSpace(tpApplicationVersion))
            {
                errorFound = true;
                errorResponse.AppendLine($"Header missing or empty: {"tp-application-version"}");
            }
            if (string.IsNullOrWhiteSpace(tpApplicationName))
            {
                errorFound = true;
                errorResponse.AppendLine($"Header missing or empty: {"tp-application-name"}");
            }
            // The token is required only when IsCloud() is false. The three application headers
            // are required everywhere.
            if (string.IsNullOrWhiteSpace(tpAuthrizationToken) && !EnvironmentUtility.IsCloud())
            {
                errorFound = true;
                errorResponse.AppendLine($"Header missing or empty: {"tp-authorization"}");
            }

            // All checks run before this point, so one 400 reports every missing header, each on
            // its own line. For example, absent id and name give two lines.
            if (errorFound)
            {
                var apiResponse = new ApiResponse();
                apiResponse.AddError(errorResponse.ToString());

                res.Dto = apiResponse;

                // The status description carries only the caller's address. The body carries the
                // header list.
                var message = $"Bad request by IP {req.UserHostAddress ?? "unknown"}";

                res.StatusCode = 400;
                res.StatusDescription = message;
                res.ContentType = "text/plain";
                res.AddHeader("WWW-Authenticate", $"{string.Empty} realm=\"{"custom api"}\"");

                var returnMessage = message;

                // If serialization throws, the finally block still writes the plain status message
                // and closes the response before the exception propagates.
                try
                {
                    if (defaultResponseContentType.Equals("application/xml", StringComparison.OrdinalIgnoreCase))
                    {
                        res.ContentType = "application/xml";
                        returnMessage = XmlSerializer.SerializeToString(apiResponse);
                    }
                    else
                    {
                        res.ContentType = "application/json";
                        returnMessage = JsonSerializer.SerializeToString(apiResponse);
                    }
                }
                finally
                {
                    res.Write(returnMessage);
                    // Closing the response ends the request here, so the service does not run.
                    res.Close();
                }
            }
        }
    }
}
