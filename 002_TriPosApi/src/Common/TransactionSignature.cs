/*
 * Gathers identifiers of one API call for transaction logging. From the request it takes the
 * account, acceptor, request and application ids in the tp-* headers, the raw URL and a lane id;
 * from the response it takes the HTTP status and, for successful calls, the amount, Express
 * response code and transaction id. SetTransactionSignatureFromRequestAndResponse runs these steps
 * in order and reads the body fields only after StatusCode is set. Each body field is tied to a
 * list of URL prefixes, and a request whose raw URL starts with none of them keeps that field's
 * default. Values come from JSON made by serializing the request or response DTO and selecting a
 * dotted path.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ServiceStack.Web;

using TriPos.Shared.Logging;

namespace TriPos.Api.Common
{
    public class TransactionSignature : ITransactionSignature
    {
        /// <summary>
        /// Response values are looked up under this top-level property of the serialized response
        /// DTO, as in Result.totalAmount.
        /// </summary>
        private const string rootProperty = "Result";

        public decimal Amount { get; set; }
        public Guid? RequestId { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public int LaneId { get; set; }
        public int AccountId { get; set; }
        public string AcceptorId { get; set; }
        public string ApplicationId { get; set; }
        public string ExpressResponseCode { get; set; }
        public string APIEndpoint { get; set; }
        public string TransactionId { get; set; }

        /// <summary>
        /// Fields this run does not set keep whatever the instance held before.
        /// </summary>
        public void SetTransactionSignatureFromRequestAndResponse(IRequest request, IResponse response, string apiEndpoint = null)
        {
            SetTransactionPropertiesFromRequest(request, apiEndpoint);
            SetLaneIdFromRequest(request);
            SetTransactionPropertiesFromResponse(response);

            // Only 200, 201 and 202 responses are searched for amount, code and transaction id; on
            // a new instance any other status leaves Amount at 0 and both strings null.
            if (StatusCode == HttpStatusCode.OK || StatusCode == HttpStatusCode.Accepted || StatusCode == HttpStatusCode.Created)
            {
                try
                {
                    // A serialization failure skips all three lookups and only logs; each lookup
                    // also handles its own parse failures.
                    var jsonResponse = JsonConvert.SerializeObject(response.Dto);
                    SetAmountFromResponse(request, jsonResponse);
                    SetExpressResponseCodeFromResponse(request, jsonResponse);
                    SetTransactionIdFromResponse(request, jsonResponse);
                }
                catch (Exception ex)
                {
                    Log.Error("unable to convert response to json.");
                }
            }
        }

        public void SetTransactionPropertiesFromRequest(IRequest request, string apiEndPoint = null)
        {
            if (request == null)
            {
                return;
            }

            // A missing or non-numeric account id header gives AccountId 0.
            var accountIdString = request.Headers["tp-express-account-id"];

            if (!int.TryParse(accountIdString, out int accountIdResult))
            {
                accountIdResult = 0;
            }

            AccountId = accountIdResult;
            AcceptorId = request.Headers["tp-express-acceptor-id"];


            var guid = request.Headers["tp-request-id"];

            // A missing or malformed tp-request-id leaves RequestId null instead of failing.
            if (!Guid.TryParse(guid, out Guid requestId))
            {
                RequestId = null;
            }
            else
            {
                RequestId = requestId;
            }
            ApplicationId = request.Headers["tp-application-id"];
            APIEndpoint = request.RawUrl;
        }

        /// <summary>
        /// The URL segment wins, and the request DTO is consulted only when the path yields 0. For
        /// example, a raw URL of /api/v1/sale is in no path list, so its lane comes from the body.
        /// </summary>
        public void SetLaneIdFromRequest(IRequest request)
        {
            LaneId = GetLaneIdFromPath(request);

            if (LaneId == 0)
            {
                LaneId = GetLaneIdFromDto(request);
            }
        }
        
        public void SetAmountFromResponse(IRequest request, string jsonResponse)
        {
            Amount = GetAmountFromDto(request, jsonResponse);
        }

        public void SetExpressResponseCodeFromResponse(IRequest request, string jsonResponse)
        {
            ExpressResponseCode = GetExpressResponseCodeFromDto(request, jsonResponse);
        }

        public void SetTransactionIdFromResponse(IRequest request, string jsonResponse)
        {
            TransactionId = GetTransactionIdFromResponse(request, jsonResponse);
        }

        /// <summary>
        /// A null response leaves StatusCode unchanged, so the caller's success check sees the
        /// earlier value, which is 0 on a new instance.
        /// </summary>
        public void SetTransactionPropertiesFromResponse(IResponse response)
        {
            if (response == null)
            {
                return;
            }

            StatusCode = (HttpStatusCode)response.StatusCode;
        }

        private static int GetLaneIdFromPath(IRequest request)
        {
            var laneId = 0;

            // Matching uses StartsWith, so /api/v1/card also covers /api/v1/card/financial and any
            // longer path that shares the prefix.
            var pathsWithLaneIdParam = new List<string>()
            {
                "/api/v1/binQuery",
                "/api/v1/card",
                "/api/v1/card/financial",
                "/api/v1/card/nonfinancial",
                "/api/v1/configuration/lanes/ip",
                "/api/v1/configuration/lanes/serial",
                "/api/v1/input",
                "/api/v1/selection",
                "/api/v1/signature",
                "/api/v1/status/lane"
            };

            string path = request.RawUrl;
            var firstIndexWithParameterValue = pathsWithLaneIdParam.FindIndex(p => path.StartsWith(p));

            if (firstIndexWithParameterValue != -1)
            {

                // The lane id is the last path segment: /api/v1/input/3 yields 3, while
                // /api/v1/status/lane with no id ends in lane and yields 0.
                var pathParts = path.Split('/');

                if (int.TryParse(pathParts[pathParts.Length - 1], out int result))
                {
                    laneId = result;
                }
                else
                {
                    laneId = 0;
                }
            }

            return laneId;
        }

        private static int GetLaneIdFromDto(IRequest request)
        {
            int laneId = 0;

            var dtosWithLaneIdParam = new List<string>()
            {
                "/api/v1/authorization",
                "/api/v1/balance",
                "/api/v1/configuration/lanes/ip",
                "/api/v1/configuration/lanes/serial",
                "/api/v1/display",
                "/api/v1/force/credit",
                "/api/v1/gift/activate",
                "/api/v1/idle",
                "/api/v1/paymentAccount",
                "/api/v1/refund",
                "/api/v1/return",
                "/api/v1/reversal",
                "/api/v1/sale",
                "/api/v1/token/paymetric",
                "/api/v1/void"
            };

            string path = request.RawUrl;
            var firstIndexWithParameterValue = dtosWithLaneIdParam.FindIndex(p => path.StartsWith(p));

            if (firstIndexWithParameterValue != -1)
            {
                // This catch covers a failure to serialize the DTO, since GetIntFromJson handles
                // its own errors.
                try
                {
                    // The request DTO is reserialized and its top-level laneId token read; a
                    // missing token or a non-integer value returns 0 through GetIntFromJson.
                    laneId = GetIntFromJson(JsonConvert.SerializeObject(request.Dto), "laneId");
                }
                catch
                {
                    Log.Error("unable to parse laneId value.");
                }
            }

            return laneId;
        }
        
        private static decimal GetAmountFromDto(IRequest request, string jsonResponse)
        {
            var amount = default(decimal);
            
            var dtosWithAmountResult = new List<string>()
            {
                "/api/v1/authorization",
                "/api/v1/force/credit",
                "/api/v1/gift/activate",
                "/api/v1/refund",
                "/api/v1/return",
                "/api/v1/reversal",
                "/api/v1/sale"
            };

            string path = request.RawUrl;
            var firstIndexWithParameterValue = dtosWithAmountResult.FindIndex(p => path.StartsWith(p));

            if (firstIndexWithParameterValue != -1)
            {

                // For example, a response serializing to {"Result":{"totalAmount":12.5}} gives
                // 12.5, and a missing path gives 0.
                amount = GetDecimalFromJson(jsonResponse, $"{rootProperty}.totalAmount");
            }

            return amount;
        }

        private static string GetExpressResponseCodeFromDto(IRequest request, string jsonResponse)
        {
            // This placeholder text is the result for unlisted endpoints and also the fallback
            // when the JSON path cannot be read.
            var code = "Endpoint does not return a code.";
            
            var dtosWithCode = new List<string>()
            {
                "/api/v1/authorization",
                "/api/v1/balance",
                "/api/v1/force/credit",
                "/api/v1/gift/activate",
                "/api/v1/paymentAccount",
                "/api/v1/refund",
                "/api/v1/return",
                "/api/v1/reversal",
                "/api/v1/sale",
                "/api/v1/status/host",
                "/api/v1/token/paymetric",
                "/api/v1/void"
            };

            string path = request.RawUrl;
            var firstIndexWithParameterValue = dtosWithCode.FindIndex(p => path.StartsWith(p));

            if (firstIndexWithParameterValue != -1)
            {
                // The code sits one level deeper, inside the _processor object of Result.
                code = GetStringFromJson(jsonResponse, $"{rootProperty}._processor.expressResponseCode", code);
            }

            return code;
        }

        private static string GetTransactionIdFromResponse(IRequest request, string jsonResponse)
        {
            // As with the response code, the placeholder serves both unlisted endpoints and
            // unreadable JSON.
            var transactionId = "Endpoint does not return a transactionId.";

            var dtosWithId = new List<string>()
            {
                "/api/v1/authorization",
                "/api/v1/balance",
                "/api/v1/force/credit",
                "/api/v1/gift/activate",
                "/api/v1/paymentAccount",
                "/api/v1/refund",
                "/api/v1/return",
                "/api/v1/reversal",
                "/api/v1/sale",
                "/api/v1/storedtransactions",
                "/api/v1/void"
            };

            string path = request.RawUrl;
            var firstIndexWithParameterValue = dtosWithId.FindIndex(p => path.StartsWith(p));

            if (firstIndexWithParameterValue != -1)
            {
                transactionId = GetStringFromJson(jsonResponse, $"{rootProperty}.transactionId", transactionId);
            }

            return transactionId;
        }

        /// <summary>
        /// Same pattern for all three readers: any failure, including a missing path whose null
        /// token makes ToObject throw, logs an error and returns the default.
        /// </summary>
        private static string GetStringFromJson(string json, string jsonPath, string defaultValue = null)
        {
            string value = defaultValue;
            try
            {
                value = GetPropertyFromJson(json, jsonPath).ToObject<string>();
            }
            catch (Exception ex)
            {
                Log.Error("unable to parse amount value.");
            }

            return value;
        }

        private static decimal GetDecimalFromJson(string json, string jsonPath, decimal defaultValue = 0)
        {
            decimal amount = defaultValue;
            try
            {
                amount = GetPropertyFromJson(json, jsonPath).ToObject<decimal>();
            }
            catch (Exception ex)
            {
                Log.Error("unable to parse amount value.");
            }

            return amount;
        }

        private static int GetIntFromJson(string json, string jsonPath, int defaultValue = 0)
        {
            var theInt = defaultValue;
            try
            {
                theInt = GetPropertyFromJson(json, jsonPath).ToObject<int>();
            }
            catch(Exception ex)
            {
                Log.Error("unable to parse amount value.");
            }

            return theInt;
        }

        /// <summary>
        /// JObject.Parse throws when the JSON is not an object, such as the text null from a null
        /// DTO; SelectToken returns null for a path that does not exist.
        /// </summary>
        private static JToken GetPropertyFromJson(string json, string jsonPath)
        {
            var obj = JObject.Parse(json);
            return obj.SelectToken(jsonPath);
        }

        /// <summary>
        /// Only the acceptor and account ids appear in the text form.
        /// </summary>
        public override string ToString()
        {
            return $"AcceptorId [{AcceptorId}] - AccountId [{AccountId}]";
        }
    }
}
