/*
 * Base result type for server-side processing. Errors gathered along the way are collected in a
 * list, and a caller can list them as text. Each error keeps an optional description, code,
 * exception message and exception type, and prints only the parts that are present.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TriPos.Shared.Models
{
    public abstract class ProcessResponse
    {
        /// <summary>
        /// Both lists start empty rather than null, so a new response reports no errors and Add
        /// works at once.
        /// </summary>
        List<ProcessResponseError> errors = new List<ProcessResponseError>();
        List<string> logs = new List<string>();

        public List<ProcessResponseError> Errors
        {
            get { return errors; }
            set { errors = value; }
        }
        /// <summary>
        /// True as soon as one error has been added, whatever its content.
        /// </summary>
        public bool HasErrors
        {
            get { return Errors.Count > 0; }
        }
        public List<string> Logs
        {
            get { return logs; }
            set { logs = value; }
        }

        /// <summary>
        /// A null, empty or whitespace description is ignored, so a blank string never counts as an
        /// error. The error is stored with an empty exception message and no type.
        /// </summary>
        public virtual void AddError(string description, string errorCode = "")
        {
            if (!string.IsNullOrWhiteSpace(description))
                Errors.Add(new ProcessResponseError(description, errorCode, string.Empty, null));
        }

        /// <summary>
        /// Skipped only when the exception is null. A blank description is still recorded here,
        /// because the exception's message and type carry the detail.
        /// </summary>
        public virtual void AddError(Exception exception, string description = "", string errorCode = "")
        {
            if (exception != null)
                Errors.Add(new ProcessResponseError(description, errorCode, exception.Message, exception.GetType()));
        }

        /// <summary>
        /// Returns an empty string when there are no errors. Each error's ToString already ends in
        /// a line break and AppendLine adds another, so errors are separated by a blank line.
        /// </summary>
        public virtual string ListErrors()
        {
            StringBuilder sb = new StringBuilder();
            if (HasErrors)
            {
                foreach (var error in Errors)
                    sb.AppendLine(error.ToString());
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// The parameterless constructor fills the strings with empty values rather than null, so
    /// ToString on a default error prints nothing.
    /// </summary>
    public class ProcessResponseError
    {
        public ProcessResponseError()
        {
            Description = string.Empty;
            ErrorCode = string.Empty;
            ExceptionMessage = string.Empty;
            ExceptionType = null;
        }
        public ProcessResponseError(string description, string errorCode, string exceptionMessage, Type exceptionType)
        {
            Description = description;
            ErrorCode = errorCode;
            ExceptionMessage = exceptionMessage;
            ExceptionType = exceptionType;
        }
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
        public Type ExceptionType { get; set; }

        /// <summary>
        /// Writes one labeled line for each part that is not blank. Code "E1" with description
        /// "Timeout" prints "Description: Timeout" and then "ErrorCode: E1". The exception type is
        /// shown by its full name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(Description))
                sb.AppendLine("Description: " + Description);
            if (!string.IsNullOrWhiteSpace(ErrorCode))
                sb.AppendLine("ErrorCode: " + ErrorCode);
            if (!string.IsNullOrWhiteSpace(ExceptionMessage))
                sb.AppendLine("Exception Message: " + ExceptionMessage);
            if (ExceptionType != null)
                sb.AppendLine("Exception Type: " + ExceptionType.FullName);
            return sb.ToString();
        }
    }
}
