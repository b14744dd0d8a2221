/*
 * Parses an XBEL reply to a tone command; a return value other than "1" makes ParseResponse itself
 * return false and record the value in ErrorMessage.
 */
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    public class SoundToneResponse : ResponseBase
    {
        private const int ExpectedResponseCount = 2;
        private const string SuccessValue = "1";
        private const string Command = "XBEL";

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
            RetVal = responseFields[1];
            // A reply of XBEL, "0" leaves RetVal "0", sets ErrorMessage to include it and returns
            // false.
            if (RetVal != "1")
            {
                ErrorMessage = $"VerifoneFA XBEL response returnValue={RetVal}";
                return false;
            }
            return true;
        }
    }
}
