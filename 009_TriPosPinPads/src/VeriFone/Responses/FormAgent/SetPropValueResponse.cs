/*
 * Parses an XSPV reply to a property-setting command, storing field 1 in RetVal; the return of
 * ParseResponse and the value of Successful are separate results.
 */
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    public class SetPropValueResponse : ResponseBase
    {
        private const int ExpectedResponseCount = 2;
        private const string SuccessValue = "1";
        private const string Command = "XSPV";

        public string RetVal { get; set; }

        public override bool Successful => RetVal == SuccessValue;

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();
            if (!ValidateCommandTypeAndLength(responseString, Command, ExpectedResponseCount))
            {
                return false;
            }
            string[] responseFields = responseString.Split(DelimKey);
            // Successful becomes true only when this field is exactly "1".
            RetVal = responseFields[1];
            return true;
        }
    }
}
