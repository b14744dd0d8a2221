/*
 * Logs each response's transaction exit when running in the cloud environment. A JSON copy of the
 * response shortens any signature data to its length, and a signature built from the request and
 * response tags the log entry.
 */
using Newtonsoft.Json;
using ServiceStack;
using ServiceStack.Logging;
using ServiceStack.Web;

namespace TriPos.Api.Common
{
    public class LogResponseFilterAttribute : ResponseFilterAttribute
    {
        public LogResponseFilterAttribute() : base()
        {
            this.Priority = -1;
        }

        public override void Execute(
            IRequest req,
            IResponse res,
            object responseDto)
        {
            if (TriPos.Shared.Utilities.EnvironmentUtility.IsCloud())
            {
                // Round-tripping through JSON gives an editable copy, so the real response is
                // never altered.
                dynamic response = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(responseDto));

                if (response["signature"] != null)
                {
                    string data = (response["signature"]["data"] == null) ? "" : response["signature"]["data"];
                    // Logs only the size, e.g. "abcd" becomes "LENGTH: 4" and missing data
                    // "LENGTH: 0".
                    response["signature"]["data"] = "LENGTH: " + data.Length;
                    responseDto = response;
                }

                var transactionSignature = new TransactionSignature();
                transactionSignature.SetTransactionSignatureFromRequestAndResponse(req, res, null);

                TriPos.Shared.Logging.Log.LogTransactionExit(transactionSignature, responseDto);
            }
        }
    }
}
