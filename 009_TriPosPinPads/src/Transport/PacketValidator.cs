/*
 * Checks pin pad responses for basic shape and throws PinPadException when a check fails, naming
 * the command and giving a short detail. A passing check returns without effect. Each method
 * covers one aspect: byte length, string length, string prefix, field count, or the value of one
 * field.
 */
namespace TriPos.PinPads.Transport
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Exceptions;
    using TriPos.Shared.Extensions;
    using Common;

    [ExcludeFromCodeCoverage] // already covered in each request's unit test
    public class PacketValidator : IPacketValidator
    {
        /// <summary>
        /// Checks the response length.
        /// </summary>
        /// <exception cref="PinPadException"> Validator failure</exception>
        public void ValidateResponseLength(byte[] response, string command, int? minLength = null)
        {
            // A null minLength checks only for a null response.
            if (response == null || (minLength != null && response.Length < minLength))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"PacketValidator {command} invalid response, rsp={response?.Length.ToString() ?? "<null>"}");
            }
        }

        /// <summary>
        /// Checks the response string length.
        /// </summary>
        /// <exception cref="PinPadException"> Validator failure</exception>
        public void ValidateResponseStringLength(string responseString, string command, int? minLength = null)
        {
            // Fails when IsNullorWhitespace holds for the string, before any length check.
            if (responseString.IsNullorWhitespace() || (minLength != null && responseString.Length < minLength))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"PacketValidator {command} invalid string length, rsps={responseString?.Length.ToString() ?? "<null>"}");
            }
        }
        
        /// <summary>
        /// Checks the response string starts with.
        /// </summary>
        public void ValidateResponseStringStartsWith(string responseString, string command, string startsWith)
        {
            // By the same check, an empty or whitespace startsWith skips the prefix test; the
            // message shows at most the first three characters of the response.
            if (responseString.IsNullorWhitespace() || !startsWith.IsNullorWhitespace() && !responseString.StartsWith(startsWith))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"PacketValidator {command} invalid response, rsps={((responseString?.Length ?? 0) >= 3 ? responseString?.Substring(0, 3) : responseString)}");
            }
        }

        public void ValidateResponseFieldsLength(string[] fields, string command, int? minFieldsLength)
        {
            // The message shows "<null>" for an empty array as well as a null one.
            if (fields == null || (minFieldsLength != null && fields.Length < minFieldsLength))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"PacketValidator {command} invalid field count, count={(fields != null && fields.Length > 0 ? fields.Length.ToString() : "<null>")}");
            }
        }

        public void ValidateResponseFieldsIndex(string[] fields, string command, int index, string expectedValue)
        {
            // The comparison ignores case under the invariant culture; an index past the end of
            // the array fails just like a mismatch.
            if (fields == null || (fields.Length <= index) || !fields[index].Equals(expectedValue, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"PacketValidator {command} invalid field, field={(fields != null && (fields.Length > index) ? fields[index] : "<null>")}");
            }
        }
    }
}
