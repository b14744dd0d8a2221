/*
 * Parses an XGCC reply: field 1 is the return value and fields 2 to 5 are a control's two corner
 * coordinates, in the order X1, Y1, X2, Y2.
 */
using System;
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    public class GetControlCoordinatesResponse : ResponseBase
    {
        private const int ExpectedResponseCount = 6;
        private const string SuccessValue = "1";
        private const string Command = "XGCC";

        public int X1 { get; private set; }
        public int Y1 { get; private set; }
        public int X2 { get; private set; }
        public int Y2 { get; private set; }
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
            // int.Parse throws FormatException on non-numeric text, so a malformed coordinate ends
            // parsing with an exception, not a false return.
            X1 = int.Parse(responseFields[2]);
            Y1 = int.Parse(responseFields[3]);
            X2 = int.Parse(responseFields[4]);
            Y2 = int.Parse(responseFields[5]);
            // True here only means the fields were read; whether the device succeeded is given by
            // Successful, that is RetVal equal to "1".
            return true;
        }
    }
}
