/*
 * Builds an XGETVAR query that names the configuration variables to read, each name preceded by a
 * field separator. It pairs the query with a GetConfigVariableResponse.
 */
using System.Text;
using System.Collections.Generic;
using TriPos.PinPads.Common;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class GetConfigVariableRequest : RequestHasResponseBase<GetConfigVariableResponse>
    {
        private const string Command = "XGETVAR";

        public List<string> VariableNames { get; set; }

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);

            // Names A and B give XGETVAR, FS, A, FS, B. With a null list this loop throws, so
            // Validate must pass first.
            foreach (var v in VariableNames)
            {
                builder.Append(PinPadTransport.StringFs);
                builder.Append(v);
            }

            return builder.ToASCIIBytes();
        }

        public override GetConfigVariableResponse CreateTypeResponse()
        {
            return new GetConfigVariableResponse();
        }

        public override bool Validate()
        {
            return VariableNames != null && VariableNames.Count > 0;
        }
    }
}
