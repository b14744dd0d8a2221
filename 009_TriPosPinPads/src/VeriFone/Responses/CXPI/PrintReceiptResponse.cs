/*
 * Parses the reply to an S40 print command by looking up the two characters after the
 * three-character command code in a fixed table and storing the PrintResult. A null, too-short or
 * unlisted reply throws a PinPadException; otherwise ParseResponse returns true, and only
 * Successful shows whether the print itself worked.
 */
using System.Collections.Generic;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.CXPI
{
    public class PrintReceiptResponse : ResponseBase
    {
        private const string Command = "S40";
        private const string Success = "00";
        private const string Unsuccessful = "01";
        private const string InvalidPrintDataFormat = "05";
        private const string NoPrinter = "06";
        private const string OutOfPaper = "07";
        private const string PrinterProblem = "08";
        private const int ResponseCodeLength = 2;

        public PrintResult Result { get; private set; }

        public override bool Successful => Result == PrintResult.OK;

        /// <summary>
        /// Each listed code maps to one PrintResult; any code not listed, such as "02", makes
        /// ParseResponse throw.
        /// </summary>
        private static readonly Dictionary<string, PrintResult> results = new Dictionary<string, PrintResult>
        {
            { Success, PrintResult.OK },
            { Unsuccessful, PrintResult.NotOK },
            { InvalidPrintDataFormat, PrintResult.InvalidData },
            { NoPrinter, PrintResult.NoPrinter },
            { OutOfPaper, PrintResult.OutOfPaper },
            { PrinterProblem, PrintResult.PrintProblem },
        };

        public override bool ParseResponse(byte[] response)
        {
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "CXPI S40 response is null");
            }

            string responseStr = response.ToAsciiString();
            // At least five characters are required so the Substring below cannot run past the
            // end.
            if (responseStr.Length < Command.Length + ResponseCodeLength)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"CXPI {Command} response {responseStr} is shorter than the minimum expected response length of {Command.Length + ResponseCodeLength}");
            }

            // The first three characters are skipped by length, not compared; for "S4007" the code
            // is "07", so Result becomes OutOfPaper, ParseResponse returns true and Successful is
            // false.
            string responseCode = responseStr.Substring(Command.Length, ResponseCodeLength);
            if (!results.TryGetValue(responseCode, out PrintResult result))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"CXPI S40 response {responseStr} has an unexpected return value");
            }

            Result = result;
            return true;
        }
    }
}
