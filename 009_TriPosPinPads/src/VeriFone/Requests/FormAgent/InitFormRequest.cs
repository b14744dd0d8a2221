/*
 * Builds the XIFM request for a named form. An optional 1 or 0 flag is added when
 * DisableFormAfterOneEvent has a value. Validate rejects a null, empty or whitespace form name.
 */
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class InitFormRequest : RequestHasResponseBase<InitFormResponse>
    {
        public string FormName { get; set; }

        public bool? DisableFormAfterOneEvent { get; set; }

        private const string Command = "XIFM";

        public override byte[] CreateRequest()
        {
            var request = new StringBuilder();
            request.Append(Command);
            request.Append(PinPadTransport.StringFs);
            request.Append(FormName);
            // A null flag leaves out both the separator and the field, so "XIFM<FS>name" is sent.
            if (DisableFormAfterOneEvent != null)
            {
                request.Append(PinPadTransport.StringFs);
                request.Append(DisableFormAfterOneEvent.Value ? "1" : "0");
            }

            return request.ToASCIIBytes();
        }

        public override InitFormResponse CreateTypeResponse()
        {
            return new InitFormResponse();
        }

        public override bool Validate()
        {
            return !string.IsNullOrWhiteSpace(FormName);
        }
    }
}
