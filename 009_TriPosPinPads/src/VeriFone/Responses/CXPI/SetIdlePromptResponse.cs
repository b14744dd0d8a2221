/*
 * Parses the reply to a Z8 idle prompt command, which carries a two-character return code right
 * after the command code in the first field.
 */
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.CXPI
{
    public class SetIdlePromptResponse : ResponseBase
    {
        private const int ExpectedResponseCount = 1;
        private const string SuccessValue = "00";
        private const string Command = "Z8";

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
            // For "Z800" this takes "00", which Successful treats as success; ParseResponse
            // returns true whatever the code is.
            RetVal = responseFields[0].Substring(Command.Length, SuccessValue.Length);
            return true;
        }
    }
}
