using Welsavo.TriPos.Validation.Contracts.Const;
using Welsavo.TriPos.Validation.Contracts.Exceptions;
using System.Runtime.CompilerServices;

namespace Welsavo.TriPos.Validation.Contracts.Logic
{
    public static partial class Guard
    {
        public static int ThrowIfIntTryParseFails(
            string input,
            string nameOfObject,
            int inputLineNumber = 0,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Parses with the current culture and integer style. Null, "", "12.5" and values
            // outside the int range such as "3000000000" all fail and throw.
            if (int.TryParse(input, out var value))
            {
                return value;
            }

            // The exception's own caller entry is filled at this throw, so it names this guard
            // method, while the text already names the guard's caller.
            throw new TryParseException(ValidationMessages.ParsingError(input, inputLineNumber.ToString(), nameOfObject, BuildCaller(callerPath, callerName, lineNumber)));
        }

        public static double ThrowIfDoubleTryParseFails(
            string input,
            string nameOfObject,
            int inputLineNumber = 0,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // The decimal and group separators follow the current culture, so "1,5" can parse
            // differently from one machine to another.
            if (double.TryParse(input, out var value))
            {
                return value;
            }

            throw new TryParseException(ValidationMessages.ParsingError(input, inputLineNumber.ToString(), nameOfObject, BuildCaller(callerPath, callerName, lineNumber)));
        }

        public static float ThrowIfFloatTryParseFails(
            string input,
            string nameOfObject,
            int inputLineNumber = 0,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            if (float.TryParse(input, out var value))
            {
                return value;
            }

            throw new TryParseException(ValidationMessages.ParsingError(input, inputLineNumber.ToString(), nameOfObject, BuildCaller(callerPath, callerName, lineNumber)));
        }

        public static decimal ThrowIfDecimalTryParseFails(
            string input,
            string nameOfObject,
            int inputLineNumber = 0,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // decimal.TryParse without a style allows separators and a sign but not an exponent,
            // so "1e3" fails here while the double guard accepts it.
            if (decimal.TryParse(input, out var value))
            {
                return value;
            }

            throw new TryParseException(ValidationMessages.ParsingError(input, inputLineNumber.ToString(), nameOfObject, BuildCaller(callerPath, callerName, lineNumber)));
        }

        public static long ThrowIfLongTryParseFails(
            string input,
            string nameOfObject,
            int inputLineNumber = 0,
            [CallerFilePath] string callerPath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Accepts values beyond the int range: "3000000000" succeeds here.
            if (long.TryParse(input, out var value))
            {
                return value;
            }

            throw new TryParseException(ValidationMessages.ParsingError(input, inputLineNumber.ToString(), nameOfObject, BuildCaller(callerPath, callerName, lineNumber)));
        }
    }
}
