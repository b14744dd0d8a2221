/*
 * Carries a list of validation failure texts as an exception, followed by a last entry naming the
 * code location that raised it. The caller-info attributes on the constructors are filled in
 * automatically at the throw site, and AddCallerInfo turns them into that last entry.
 */
using Welsavo.TriPos.Validation.Contracts.Const;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Welsavo.TriPos.Validation.Contracts.Exceptions
{
    [Serializable]
    public class ModelValidationException : Exception
    {
        public IList<string> Messages { get; set; } = new List<string>();

        public ModelValidationException() { }

        public ModelValidationException(string message, Exception innerException) : base(message, innerException) { }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected ModelValidationException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Wraps another exception. The base message is the invalid-configuration text, and
        /// Messages holds only the caller entry.
        /// </summary>
        public ModelValidationException(
            Exception ex,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0) : base(ValidationMessages.InvalidConfiguration, ex)
        {
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public ModelValidationException(
            string message,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0) 
        {
           // A null or blank message leaves Messages empty and adds no caller entry, so the
           // exception then carries no text of its own.
           if(string.IsNullOrWhiteSpace(message)) return;

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public ModelValidationException(
            IList<string> messages,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Messages still holds the List from its initializer here, so the cast works. The
            // incoming items are copied, so later changes to the caller's list do not reach the
            // exception.
            if (messages == null || !messages.Any()) return;
            ((List<string>)Messages).AddRange(messages);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }


        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            Messages.Add($"{nameof(ModelValidationException)}: " + ValidationMessages.GetCallerString(callerName, callerFilePath, lineNumber));
        }
    }
}
