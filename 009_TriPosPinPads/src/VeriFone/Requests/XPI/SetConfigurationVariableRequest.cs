/*
 * Builds an M41 request that sets configuration variables as name=value pairs, and supplies an
 * empty SetConfigurationVariableResponse for the reply.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.Xpi
{
    public class SetConfigurationVariableRequest : RequestHasResponseBase<SetConfigurationVariableResponse>
    {
        private const string Command = "M41";

        /// <summary>
        /// OrderedDictionary keeps insertion order, so pairs are written in the order they were
        /// added.
        /// </summary>
        public IOrderedDictionary Variables { get; set; } = new OrderedDictionary();
        
        public override byte[] CreateRequest()
        {
            var sb = new StringBuilder();
            sb.Append(Command);
            // Each entry adds a separator then key=value, so {A: 1} yields M41, separator, "A=1";
            // a null value appends nothing and leaves "A=". The loop throws if Variables was set
            // to null.
            foreach (DictionaryEntry variable in Variables)
            {
                sb.Append(PinPadTransport.StringFs);
                sb.Append(variable.Key);
                sb.Append("=");
                sb.Append(variable.Value);
            }

            return sb.ToASCIIBytes();
        }

        public override SetConfigurationVariableResponse CreateTypeResponse()
        {
            return new SetConfigurationVariableResponse();
        }

        public override bool Validate()
        {
            return Variables != null && Variables.Count > 0;
        }
    }
}
