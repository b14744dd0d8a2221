/*
 * Models one API error as a data contract. Five constructors fill the user, developer, code and
 * exception-type text from nothing, an Exception, a Type or raw strings. ToString renders the
 * non-blank fields as labelled lines. ApiResponse creates these through its AddError overloads,
 * keeps them in its Errors list and joins their ToString output in ListErrors. So whatever each
 * constructor leaves in a field decides both the serialized error and the listed message.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Only DataMember properties are serialized, under the camel-case names given, so renaming a
    /// C# property keeps the wire name while changing a Name value changes what clients receive.
    /// </summary>
    [DataContract(Name = "error")]
    public class ApiError
    {
        /// <summary>
        /// Every field starts as an empty string, not null, so ToString skips each one.
        /// </summary>
        public ApiError()
        {
            UserMessage = string.Empty;
            DeveloperMessage = string.Empty;
            ErrorType = string.Empty;
            ExceptionMessage = string.Empty;
            ExceptionTypeFullName = string.Empty;
            ExceptionTypeShortName = string.Empty;
        }

        /// <summary>
        /// A null exception yields the same all-empty error as the parameterless constructor.
        /// Otherwise only the message and the two type names come from it, and the developer
        /// message and code stay empty.
        /// </summary>
        public ApiError(Exception ex)
        {
            UserMessage = string.Empty;
            DeveloperMessage = string.Empty;
            ErrorType = string.Empty;
            ExceptionMessage = string.Empty;
            ExceptionTypeFullName = string.Empty;
            ExceptionTypeShortName = string.Empty;

            if (ex != null)
            {
                ExceptionMessage = ex.Message;
                // FullName includes the namespace and Name does not: an ArgumentException gives
                // System.ArgumentException and ArgumentException.
                ExceptionTypeFullName = ex.GetType().FullName;
                ExceptionTypeShortName = ex.GetType().Name;
            }
        }

        /// <summary>
        /// The three strings are stored as passed, null included, and a null exceptionType leaves
        /// both type names empty. ApiResponse.AddError passes null here for a plain description.
        /// </summary>
        public ApiError(string developerMessage, string errorType, string exceptionMessage, Type exceptionType)
        {
            UserMessage = string.Empty;
            DeveloperMessage = developerMessage;
            ErrorType = errorType;
            ExceptionMessage = exceptionMessage;
            ExceptionTypeFullName = string.Empty;
            ExceptionTypeShortName = string.Empty;

            if (exceptionType != null)
            {
                ExceptionTypeFullName = exceptionType.FullName;
                ExceptionTypeShortName = exceptionType.Name;
            }
        }

        /// <summary>
        /// UserMessage is not assigned here and stays null, which ToString still skips because it
        /// tests IsNullOrWhiteSpace. ApiResponse.AddError(ResponseStatus) passes one error code as
        /// both type names.
        /// </summary>
        public ApiError(string developerMessage, string errorType, string exceptionMessage, string exceptionTypeFullName, string exceptionTypeShortName)
        {
            DeveloperMessage = developerMessage;
            ErrorType = errorType;
            ExceptionMessage = exceptionMessage;
            ExceptionTypeFullName = exceptionTypeFullName;
            ExceptionTypeShortName = exceptionTypeShortName;
        }

        /// <summary>
        /// Leaves UserMessage null and the three exception fields empty.
        /// </summary>
        public ApiError(string developerMessage, string errorType)
        {
            DeveloperMessage = developerMessage;
            ErrorType = errorType;
            ExceptionMessage = string.Empty;
            ExceptionTypeFullName = string.Empty;
            ExceptionTypeShortName = string.Empty;
        }

        [DataMember(Name = "userMessage")]
        [Description("An error message targeted at the end user of the integrated business application.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "4096", DefaultParam = "")]
        public string UserMessage { get; set; }

        [DataMember(Name = "developerMessage")]
        [Description("An error message targeted at the developer of the integrated business application.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "4096", DefaultParam = "")]
        public string DeveloperMessage { get; set; }

        [DataMember(Name = "errorType")]
        [Description("Code associated with the error if it exists.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "1000", DefaultParam = "")]
        public string ErrorType { get; set; }

        [DataMember(Name = "exceptionMessage")]
        [Description("The body of the exception message.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "4096", DefaultParam = "")]
        public string ExceptionMessage { get; set; }

        [DataMember(Name = "exceptionTypeFullName")]
        [Description("The full name of the exception.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "100", DefaultParam = "")]
        public string ExceptionTypeFullName { get; set; }

        [DataMember(Name = "exceptionTypeShortName")]
        [Description("The short name of the exception.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "100", DefaultParam = "")]
        public string ExceptionTypeShortName { get; set; }

        /// <summary>
        /// Converts an ApiError into a string
        /// </summary>
        /// <returns>The string var.</returns>
        public override string ToString()
        {
            // Appends one labelled line per field in a fixed order, skipping null, empty and
            // whitespace-only values; ExceptionTypeShortName is never printed. For example,
            // DeveloperMessage "Timeout" and ErrorType "E1" with the rest blank give "Developer
            // Message: Timeout" and "Error Type: E1", each ending in a newline. An all-blank error
            // returns an empty string.
            StringBuilder stringVar = new System.Text.StringBuilder();

            // Ensure a rich error message for the end user to know exactly what went wrong
            if (!string.IsNullOrWhiteSpace(UserMessage))
            {
                stringVar.AppendLine("User Message: " + UserMessage);
            }

            if (!string.IsNullOrWhiteSpace(DeveloperMessage))
            {
                stringVar.AppendLine("Developer Message: " + DeveloperMessage);
            }

            if (!string.IsNullOrWhiteSpace(ErrorType))
            {
                stringVar.AppendLine("Error Type: " + ErrorType);
            }

            if (!string.IsNullOrWhiteSpace(ExceptionMessage))
            {
                stringVar.AppendLine("Exception Message: " + ExceptionMessage);
            }

            if (!string.IsNullOrWhiteSpace(ExceptionTypeFullName))
            {
                stringVar.AppendLine("Exception Type: " + ExceptionTypeFullName);
            }

            return stringVar.ToString();
        }
    }
}
