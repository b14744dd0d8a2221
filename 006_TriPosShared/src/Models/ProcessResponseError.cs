/*
 * One error entry for ProcessResponse: a description, an error code and, optionally, the message
 * and type of an exception, printed by ToString as labelled lines.
 */
using System;
using System.Text;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class ProcessResponseError
    {
        /// <summary>
        /// Starts with empty strings and no type, so ToString prints nothing until fields are set.
        /// </summary>
        public ProcessResponseError()
        {
            Description = string.Empty;
            ErrorCode = string.Empty;
            ExceptionMessage = string.Empty;
            ExceptionType = null;
        }

        public ProcessResponseError(string description, string errorCode, string exceptionMessage, System.Type exceptionType)
        {
            Description = description;
            ErrorCode = errorCode;
            ExceptionMessage = exceptionMessage;
            ExceptionType = exceptionType;
        }

        /// <summary>
        /// For errors that do not come from an exception: the exception message is left empty and
        /// the type null.
        /// </summary>
        public ProcessResponseError(string description, string errorCode)
        {
            Description = description;
            ErrorCode = errorCode;
            ExceptionMessage = string.Empty;
            ExceptionType = null;
        }

        public string Description { get; set; }
        public string ErrorCode { get; set; }
        public string ExceptionMessage { get; set; }
        public System.Type ExceptionType { get; set; }

        /// <summary>
        /// Each part is printed only when it has content, one labelled line each, and the type is
        /// shown by its full name. For example, with Description "Card declined" and every other
        /// field empty, the result is the single line "Description: Card declined". When all fields
        /// are blank the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(Description))
            {
                sb.AppendLine("Description: " + Description);
            }

            if (!string.IsNullOrWhiteSpace(ErrorCode))
            {
                sb.AppendLine("ErrorCode: " + ErrorCode);
            }

            if (!string.IsNullOrWhiteSpace(ExceptionMessage))
            {
                sb.AppendLine("Exception Message: " + ExceptionMessage);
            }

            if (ExceptionType != null)
            {
                sb.AppendLine("Exception Type: " + ExceptionType.FullName);
            }

            return sb.ToString();
        }

    }
}
