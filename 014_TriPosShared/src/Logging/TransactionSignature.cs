/*
 * Derives a per-transaction log signature from a ServiceStack request and response: account,
 * acceptor, request and application ids come from headers, the endpoint from the raw URL, the lane
 * from the URL or request DTO, and the status from the response. Amount, express response code and
 * transaction id are read from the serialized response DTO under its Result property, only when
 * the status is 200, 201 or 202. Each lookup applies only when the raw URL starts with one of a
 * hard-coded list of prefixes, and every parse failure is logged and replaced by a default rather
 * than thrown.
 */
using System;
using ServiceStack.Web;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;

namespace TriPos.Shared.Logging
{
    public class TransactionSignature : ITransactionSignature
    {
        /// <summary>
        /// Top-level JSON property under which every response lookup path starts, as in
        /// Result.totalAmount.
        /// </summary>
        const string rootProperty = "Result";

        public decimal Amount { get; set; }
        public Guid? RequestId { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public int LaneId { get; set; } = 0;
        public int AccountId { get; set; } = 0;
        public string AcceptorId { get; set; }
        public string ApplicationId { get; set; }
        public string ExpressResponseCode { get; set; }
        public string APIEndpoint { get; set; }
        public string TransactionId { get; set; }
        /// <summary>
        /// Fills every field in one pass; the request must be non-null, because the lane lookup
        /// reads its RawUrl.
        /// </summary>
        public void SetTransactionSignatureFromRequestAndResponse(IRequest request, IResponse response, string apiEndpoint = null)
        {
            SetTransactionPropertiesFromRequest(request,apiEndpoint);
            SetLaneIdFromRequest(request);
            // Must run before the status check below, since StatusCode gates the JSON reads; a
            // null response leaves StatusCode at 0, so nothing is parsed.
            SetTransactionPropertiesFromResponse(response);

            if ((StatusCode == HttpStatusCode.OK) || (StatusCode == HttpStatusCode.Accepted) || (StatusCode == HttpStatusCode.Created))
            {
                try
                {
                    // Serializes the DTO once; each of the three setters reparses this same string
                    // on its own, so one missing field does not stop the others.
                    var jsonResponse = JsonConvert.SerializeObject(response.Dto);
                    SetAmountFromResponse(request,jsonResponse);
                    SetExpressResponseCodeFromResponse(request, jsonResponse);
                    SetTransactionIdFromResponse(request,jsonResponse);
                }
                catch (Exception)
                {
                    // A DTO that cannot be serialized leaves Amount, ExpressResponseCode and
                    // TransactionId at their current values.
                    Log.Error("unable to convert response to json.");
                }
            }
        }



        /// <summary>
        /// A missing or non-integer account id yields 0, a missing or non-GUID request id yields
        /// null, and AcceptorId and ApplicationId are copied as the header indexer returns them.
        /// </summary>
        public void SetTransactionPropertiesFromRequest(IRequest request, string apiEndPoint = null)
        {
            if (request == null) { return; }

            int accountId;
            if (!int.TryParse(request.Headers["tp-express-account-id"], out accountId))
            {
                accountId = 0;
            }
            AccountId = accountId;

            AcceptorId = request.Headers["tp-express-acceptor-id"];

            Guid requestId;
            if (!Guid.TryParse(request.Headers["tp-request-id"], out requestId))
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
        /// The path lookup wins; the DTO is consulted only when the path yields 0, so a lane id of
        /// 0 in the URL also falls back to the DTO. Routes in both lists, such as the lanes ip and
        /// serial configuration routes, can use either source.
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

        public void SetTransactionPropertiesFromResponse(IResponse response)
        {
            if (response == null) { return; }
            StatusCode = (HttpStatusCode)response.StatusCode;
        }

        private static int GetLaneIdFromPath(IRequest request)
        {
            var laneId = 0;
            var dtoLaneIdPathList = new List<string>();
            dtoLaneIdPathList.Add("/api/v1/binQuery");
            dtoLaneIdPathList.Add("/api/v1/card");
            dtoLaneIdPathList.Add("/api/v1/card/financial");
            dtoLaneIdPathList.Add("/api/v1/card/nonfinancial");
            dtoLaneIdPathList.Add("/api/v1/configuration/lanes/ip");
            dtoLaneIdPathList.Add("/api/v1/configuration/lanes/serial");
            dtoLaneIdPathList.Add("/api/v1/input");
            dtoLaneIdPathList.Add("/api/v1/selection");
            dtoLaneIdPathList.Add("/api/v1/signature");
            dtoLaneIdPathList.Add("/api/v1/status/lane");

            string path = request.RawUrl;
            // StartsWith is a culture-sensitive, case-sensitive prefix test, so /api/v1/card also
            // matches /api/v1/cardX.
            if (dtoLaneIdPathList.FindIndex(p => path.StartsWith(p)) != -1)
            {
                string[] pathParts = path.Split('/');
                int result;
                // The lane id is the last path segment: /api/v1/status/lane/3 gives 3, while
                // /api/v1/card, a trailing slash, or ?x=1 stuck to the last segment makes the
                // parse fail and gives 0.
                laneId = (int.TryParse(pathParts[pathParts.Length -1], out result)) ? result : 0;
            }
            return laneId;
        }
        private static int GetLaneIdFromDto(IRequest request)
        {
            var laneId = 0;
            var dtoLaneIdPathList = new List<string>();
            dtoLaneIdPathList.Add("/api/v1/authorization");
            dtoLaneIdPathList.Add("/api/v1/balance");
            dtoLaneIdPathList.Add("/api/v1/configuration/lanes/ip");
            dtoLaneIdPathList.Add("/api/v1/configuration/lanes/serial");
            dtoLaneIdPathList.Add("/api/v1/display");
            dtoLaneIdPathList.Add("/api/v1/force/credit");
            dtoLaneIdPathList.Add("/api/v1/gift/activate");
            dtoLaneIdPathList.Add("/api/v1/idle");
            dtoLaneIdPathList.Add("/api/v1/paymentAccount");
            dtoLaneIdPathList.Add("/api/v1/refund");
            dtoLaneIdPathList.Add("/api/v1/return");
            dtoLaneIdPathList.Add("/api/v1/reversal");
            dtoLaneIdPathList.Add("/api/v1/sale");
            dtoLaneIdPathList.Add("/api/v1/token/paymetric");
            dtoLaneIdPathList.Add("/api/v1/void");            

            string path = request.RawUrl;
            if (dtoLaneIdPathList.FindIndex(p => path.StartsWith(p)) != -1)
            {
                try
                {
                    // Reads the top-level laneId property of the serialized request DTO; a missing
                    // property or a non-object DTO is caught inside GetIntFromJson and gives 0,
                    // while the catch here covers serialization itself.
                    laneId = GetIntFromJson(JsonConvert.SerializeObject(request.Dto), "laneId", 0);
                }
                catch
                {
                    Log.Error("unable to parse laneId value.");
                }
            }
            return laneId;
        }

        /// <summary>
        /// Only these monetary routes report an amount; other routes, and any failure, give 0.
        /// </summary>
        private static decimal GetAmountFromDto(IRequest request, string jsonResponse)
        {
            var amount = new decimal();
            var foundAmount = new List<string>();
            foundAmount.Add("/api/v1/authorization");
            foundAmount.Add("/api/v1/force/credit");
            foundAmount.Add("/api/v1/gift/activate");
            foundAmount.Add("/api/v1/refund");
            foundAmount.Add("/api/v1/return");
            foundAmount.Add("/api/v1/reversal");
            foundAmount.Add("/api/v1/sale");
            string path = request.RawUrl;
            if (foundAmount.FindIndex(p => path.StartsWith(p)) != -1)
            {
                amount = GetDecimalFromJson(jsonResponse, $"{rootProperty}.totalAmount");
            }
            return amount;
        }

        private static string GetExpressResponseCodeFromDto(IRequest request, string jsonResponse)
        {
            // This text stays when the route is not listed; for a listed route it is also the
            // fallback when Result._processor.expressResponseCode is missing, while an explicit
            // JSON null yields null.
            var expressResponseCode = $"Endpoint does not return a code.";
            var foundExpressResponseCode = new List<string>();
            foundExpressResponseCode.Add("/api/v1/authorization");
            foundExpressResponseCode.Add("/api/v1/balance");
            foundExpressResponseCode.Add("/api/v1/force/credit");
            foundExpressResponseCode.Add("/api/v1/gift/activate");
            foundExpressResponseCode.Add("/api/v1/paymentAccount");
            foundExpressResponseCode.Add("/api/v1/refund");
            foundExpressResponseCode.Add("/api/v1/return");
            foundExpressResponseCode.Add("/api/v1/reversal");
            foundExpressResponseCode.Add("/api/v1/sale");
            foundExpressResponseCode.Add("/api/v1/status/host");
            foundExpressResponseCode.Add("/api/v1/token/paymetric");
            foundExpressResponseCode.Add("/api/v1/void");
            string path = request.RawUrl;
            if (foundExpressResponseCode.FindIndex(p => path.StartsWith(p)) != -1)
            {
                expressResponseCode = GetStringFromJson(jsonResponse, $"{rootProperty}._processor.expressResponseCode", expressResponseCode);
            }
            return expressResponseCode;
        }

        private static string GetTransactionIdFromResponse(IRequest request, string jsonResponse)
        {
            // Same scheme as the response code, reading Result.transactionId; storedtransactions
            // is listed here but not for the code or the amount.
            var transactionId = $"Endpoint does not return a transactionId.";
            var foundTransactionID = new List<string>();
            foundTransactionID.Add("/api/v1/authorization");
            foundTransactionID.Add("/api/v1/balance");
            foundTransactionID.Add("/api/v1/force/credit");
            foundTransactionID.Add("/api/v1/gift/activate");
            foundTransactionID.Add("/api/v1/paymentAccount");
            foundTransactionID.Add("/api/v1/refund");
            foundTransactionID.Add("/api/v1/return");
            foundTransactionID.Add("/api/v1/reversal");
            foundTransactionID.Add("/api/v1/sale");
            foundTransactionID.Add("/api/v1/storedtransactions");
            foundTransactionID.Add("/api/v1/void");
            string path = request.RawUrl;
            if (foundTransactionID.FindIndex(p => path.StartsWith(p)) != -1)
            {
                transactionId = GetStringFromJson(jsonResponse, $"{rootProperty}.transactionId", transactionId);
            }
            return transactionId;
        }


        /// <summary>
        /// The three typed readers share one scheme: parse, select the dotted path, convert, and
        /// fall back to defaultValue on any exception, including a missing path, since SelectToken
        /// then returns null and ToObject fails.
        /// </summary>
        private static string GetStringFromJson(string json, string jsonPath, string defaultValue)
        {
            var returnValue = defaultValue;
            try
            {
                returnValue = GetPropertyFromJson(json, jsonPath).ToObject<string>();
            }
            catch (Exception)
            {
                Log.Error("unable to parse amount value.");
            }
            return returnValue;
        }

        private static decimal GetDecimalFromJson(string json, string jsonPath, decimal defaultValue = 0)
        {
            decimal returnValue = defaultValue;
            try
            {
                returnValue = GetPropertyFromJson(json, jsonPath).ToObject<decimal>();
            }
            catch (Exception)
            {
                Log.Error("unable to parse amount value.");
            }
            return returnValue;
        }

        private static int GetIntFromJson(string json, string jsonPath, int defaultValue = 0)
        {
            int returnValue = defaultValue;
            try
            {
                returnValue = GetPropertyFromJson(json, jsonPath).ToObject<int>();
            }
            catch (Exception)
            {
                Log.Error("unable to parse amount value.");
            }
            return returnValue;
        }

        private static JToken GetPropertyFromJson(string json, string jsonPath)
        {
            // Throws when json is not a JSON object, such as "null" from a null DTO; every caller
            // catches this. The dotted path walks nested objects, so
            // _processor.expressResponseCode reaches two levels down.
            JObject obj = JObject.Parse(json);
            return obj.SelectToken(jsonPath);
        }

        public override string ToString()
        {
            // Example: acceptor 123 and account 5 give AcceptorId [123] - AccountId [5]; all other
            // fields are left out.
            return $"AcceptorId [{AcceptorId}] - AccountId [{AccountId}]";
        }
    }
}
