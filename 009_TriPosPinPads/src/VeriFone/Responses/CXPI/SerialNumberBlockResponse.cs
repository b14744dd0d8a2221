/*
 * Parses an S95 reply into device identification strings when constructed. The reply is split on
 * the field separator byte; the first field is split again on the group separator to get the
 * model, and the later fields give the application, security, EMV kernel and operating system
 * versions and the serial number. Problems are logged rather than thrown, and a wrong type or too
 * few fields leaves every property null.
 */
using System;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.VeriFone.Responses.CXPI
{
    public class SerialNumberBlockResponse
    {
        private const string ResponseType = "S95";
        private const int MinimumResponseLength = 2;
        private const int TerminalNameFieldIndex = 0;
        private const int MinimumResponseFieldCount = 5;
        private const int CoreLibraryVersionIndex = 2;
        private const int EmvKernelVersionIndex = 3;
        private const int SerialNumberOffsetInField = 4;
        private const int ApplicationVersionsFieldIndex = 1;
        private const int OperatingSystemVersionsFieldIndex = 5;
        private const int ExtendedCodeIdentifierLength = 2;
        private const int ModelIndex = 1;
        private const byte FieldSeparator = 28;
        private const byte GroupSeparator = 29;


        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string ApplicationVersion { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string SecurityVersion { get; set; }
        public string EmvKernelVersion { get; set; }

        public SerialNumberBlockResponse(byte[] byteArrayResponse)
        {
            // Null or short input is only logged; parsing still continues below.
            if (byteArrayResponse == null || byteArrayResponse.Length < MinimumResponseLength)
            {
                Log.Error($"VerifoneXPI S95 response rsp={byteArrayResponse?.Length.ToString() ?? "<null>"}");
            }
            string response = byteArrayResponse.ToAsciiString();
            ParseResponseString(response);
        }

        public void ParseResponseString(string response)
        {
            Log.Trace($"VerifoneXPI {response}");
            if (!response.StartsWith(ResponseType))
            {
                Log.Error($"VerifoneXPI S95 error response e={response.Substring(0,ResponseType.Length)}");
                return;
            }

            // StringSplitOptions.None keeps empty fields, so an empty value still takes its slot
            // and the indexes below stay aligned.
            string[] responseFields = response.Split(FieldSeparator, StringSplitOptions.None);
            if (responseFields.Length < MinimumResponseFieldCount)
            {
                Log.Error($"VerifoneXPI S95 error response fields f={responseFields.Length}");
                return;
            }
            
            string[] terminalType = responseFields[TerminalNameFieldIndex].Split(GroupSeparator, StringSplitOptions.None);
            // The model is the second group-separated part of field 0 without its first two
            // characters; for "S95", group separator, "xxABC " it becomes "ABC".
            Model = terminalType[ModelIndex].Substring(ExtendedCodeIdentifierLength).Trim();
            SecurityVersion = responseFields[CoreLibraryVersionIndex].Trim();
            EmvKernelVersion = responseFields[EmvKernelVersionIndex].Trim();
            // SerialNumberOffsetInField is used as a whole-field index here, so the serial number
            // is field 4.
            SerialNumber = responseFields[SerialNumberOffsetInField].Trim();
            ApplicationVersion = responseFields[ApplicationVersionsFieldIndex].Trim();
            OperatingSystemVersion = responseFields[OperatingSystemVersionsFieldIndex].Trim();
        }
    }
}
