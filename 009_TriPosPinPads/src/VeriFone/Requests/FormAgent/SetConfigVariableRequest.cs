/*
 * Builds an XSETVAR command that writes configuration variables as key=value fields. The fields
 * follow the insertion order kept by the ordered dictionary. It is paired with a
 * SetConfigVariableResponse, and Validate requires at least one entry.
 */
using System.Text;
using System.Collections.Specialized;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;
using TriPos.PinPads.VeriFone.Responses.FormAgent;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class SetConfigVariableRequest : RequestHasResponseBase<SetConfigVariableResponse>
    {
        private const string Command = "XSETVAR";

        public IOrderedDictionary Variables { get; set; } = new OrderedDictionary();

        public override byte[] CreateRequest()
        {
            var builder = new StringBuilder();
            builder.Append(Command);

            // Entries a→1 then b→2 give XSETVAR, FS, a=1, FS, b=2. Keys and values are appended
            // through their text form, and a null value leaves nothing after '='.
            foreach (System.Collections.DictionaryEntry v in Variables)
            {
                builder.Append(PinPadTransport.StringFs);
                builder.Append(v.Key);
                builder.Append("=");
                builder.Append(v.Value);
            }

            return builder.ToASCIIBytes();
        }

        public override SetConfigVariableResponse CreateTypeResponse()
        {
            return new SetConfigVariableResponse();
        }

        public override bool Validate()
        {
            return Variables != null && Variables.Count > 0;
        }
    }
}
