/*
 * Parses the M44 reply to a configuration write, where each field after the first holds a result
 * code; the reply counts as successful only if every one starts with "00".
 */
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.CXPI
{
    public class SetConfigurationVariableResponse : ResponseBase
    {
        private const string Command = "M44";
        private const int MinResponseFieldCount = 2;
        private const string SuccessValue = "00";

        public override bool Successful => RetVal?.StartsWith(SuccessValue) ?? false;

        public string RetVal { get; set; }

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();
            if (!ValidateCommandTypeAndLength(responseString, Command, MinResponseFieldCount))
            {
                return false;
            }
            string[] responseFields = responseString.Split(DelimKey);
            // Fields are checked in order from index 1; the first that does not start with "00"
            // sets ErrorMessage and stops, leaving that field in RetVal so Successful is false
            // too. For fields M44, 00, 05 the check fails at index 2.
            for (int responseFieldIndex = 1; responseFieldIndex < responseFields.Length; ++responseFieldIndex)
            {
                RetVal = responseFields[responseFieldIndex];
                if (!RetVal.StartsWith(SuccessValue))
                {
                    ErrorMessage = $"VerifoneFA M44 response was unsuccessful field index={responseFieldIndex} field value={responseFields[responseFieldIndex]}";
                    return false;
                }
            }
            // After the loop RetVal holds the last field.
            return RetVal.StartsWith(SuccessValue);
        }
    }
}
