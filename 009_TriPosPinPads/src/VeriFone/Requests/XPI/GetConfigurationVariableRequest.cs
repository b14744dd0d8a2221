/*
 * Builds an M40 request that asks for one or more configuration variables by name, and supplies an
 * empty GetConfigurationVariableResponse to receive the reply.
 */
using System.Collections.Generic;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.Xpi
{
    public class GetConfigurationVariableRequest : RequestHasResponseBase<GetConfigurationVariableResponse>
    {
        private const string Command = "M40";

        public List<string> VariableNames { get; set; }

        public override byte[] CreateRequest()
        {
            var sb = new StringBuilder();
            sb.Append(Command);
            // Each name is preceded by the transport's separator string, so ["A","B"] yields M40,
            // separator, A, separator, B; a null list throws here, so Validate is expected to pass
            // first.
            foreach (string variableName in VariableNames)
            {
                sb.Append(PinPadTransport.StringFs);
                sb.Append(variableName);
            }

            return sb.ToASCIIBytes();
        }

        public override GetConfigurationVariableResponse CreateTypeResponse()
        {
            return new GetConfigurationVariableResponse();
        }

        public override bool Validate()
        {
            // An empty list would otherwise produce a bare "M40".
            return VariableNames != null && VariableNames.Count > 0;
        }
    }
}
