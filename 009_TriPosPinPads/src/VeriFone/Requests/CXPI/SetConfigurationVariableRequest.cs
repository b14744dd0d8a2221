/*
 * Builds the M44 request that sets configuration variables as key=value pairs, in the dictionary's
 * insertion order. A byte form and a string form are both available. Validate requires a non-null,
 * non-empty dictionary.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.CXPI;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class SetConfigurationVariableRequest : RequestHasResponseBase<SetConfigurationVariableResponse>
    {
        public const string Command = "M44";

        /// <summary>
        /// The constructor replaces this initial value; passing null leaves Variables null, which
        /// Validate reports as false.
        /// </summary>
        public IOrderedDictionary Variables { get; set; } = new OrderedDictionary();

        public SetConfigurationVariableRequest(OrderedDictionary variables)
        {
            Variables = variables;
        }

        public override byte[] CreateRequest()
        {
            var request = new StringBuilder();
            request.Append(Command);

            // The byte form puts FS between pairs; unlike CreateRequestString, none follows the
            // last pair.
            foreach (DictionaryEntry variable in Variables)
            {
                // After the first pair the builder always holds at least the "=", so this test is
                // true for exactly the second and later pairs.
                if (request.Length > Command.Length)
                {
                    request.Append(PinPadTransport.StringFs);
                }
                request.Append(variable.Key);
                request.Append("=");
                // A null key or value appends nothing, giving for example "A=".
                request.Append(variable.Value);
            }
            
            return request.ToASCIIBytes();
        }

        public string CreateRequestString()
        {
            // Example: pairs A=1 and B=2 give "M44A=1<FS>B=2<FS>" here but "M44A=1<FS>B=2" from
            // CreateRequest.
            var request = new StringBuilder(Command);
            foreach (DictionaryEntry variable in Variables)
            {
                request.Append(variable.Key);
                request.Append("=");
                request.Append(variable.Value);
                request.Append(PinPadTransport.StringFs);
            }
            
            return request.ToString();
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
