/*
 * Builds the XSPV request that sets one property of a control. The fields are control id, property
 * name, upper-cased property type name and value, separated by FS.
 */
using System;
using System.Text;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public class SetPropValueRequest : RequestHasResponseBase<SetPropValueResponse>
    {
        public int? ControlId { get; set; }

        public string PropName { get; set; }

        public string PropValue { get; set; }

        public VerifonePropertyType? PropType { get; set; }

        private const string Command = "XSPV";

        public override byte[] CreateRequest()
        {
            var request = new StringBuilder();
            request.Append(Command);
            request.Append(PinPadTransport.StringFs);
            request.Append(ControlId);
            request.Append(PinPadTransport.StringFs);
            request.Append(PropName);
            request.Append(PinPadTransport.StringFs);
            // PropType must be set and be a defined member. Otherwise .Value throws, or GetName
            // returns null and ToUpper throws.
            request.Append(Enum.GetName(typeof(VerifonePropertyType), PropType.Value).ToUpper());
            request.Append(PinPadTransport.StringFs);
            request.Append(PropValue);

            return request.ToASCIIBytes();
        }

        public override bool Validate()
        {
            // Only null is rejected, so empty name and value strings pass.
            return ControlId != null && PropType != null && PropName != null && PropValue != null;
        }

        public override SetPropValueResponse CreateTypeResponse()
        {
            return new SetPropValueResponse();
        }
    }
}
