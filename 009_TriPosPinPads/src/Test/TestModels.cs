/*
 * Defines the serializable error and response envelope for results from a virtual pinpad API.
 * VirtualPinPadApiResponse<T> carries a typed Result alongside a list of VirtualPinPadApiError
 * entries and a list of log strings. Its AddError overloads build the error entries, and
 * ListErrors joins their ToString output into one text. The data-contract names on types and
 * members set the field names used when they are serialized.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Test
{
    using Newtonsoft.Json;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    /// Every constructor assigns all five strings, so any field not supplied starts empty rather
    /// than null, unless a caller passes null explicitly.
    /// </summary>
    [DataContract(Name = "error")]
    public class VirtualPinPadApiError
    {
        #region Constructors

        public VirtualPinPadApiError()
        {
            this.Description = string.Empty;
            this.ErrorCode = string.Empty;
            this.ExceptionMessage = string.Empty;
            this.ExceptionTypeFullName = string.Empty;
            this.ExceptionTypeShortName = string.Empty;
        }

        /// <summary>
        /// A null exception yields an entry with every field empty. Otherwise Description and
        /// ErrorCode stay empty and the exception fills the rest; for example,
        /// System.InvalidOperationException becomes the full name and InvalidOperationException the
        /// short name.
        /// </summary>
        public VirtualPinPadApiError(Exception ex)
        {
            this.Description = string.Empty;
            this.ErrorCode = string.Empty;
            this.ExceptionMessage = string.Empty;
            this.ExceptionTypeFullName = string.Empty;
            this.ExceptionTypeShortName = string.Empty;

            if (ex != null)
            {
                this.ExceptionMessage = ex.Message;
                this.ExceptionTypeFullName = ex.GetType().FullName;
                this.ExceptionTypeShortName = ex.GetType().Name;
            }
        }

        /// <summary>
        /// A null exceptionType leaves both type names empty. AddError(string, string) relies on
        /// this by passing null.
        /// </summary>
        public VirtualPinPadApiError(
            string description,
            string errorCode,
            string exceptionMessage,
            Type exceptionType)
        {
            this.Description = description;
            this.ErrorCode = errorCode;
            this.ExceptionMessage = exceptionMessage;
            this.ExceptionTypeFullName = string.Empty;
            this.ExceptionTypeShortName = string.Empty;

            if (exceptionType != null)
            {
                this.ExceptionTypeFullName = exceptionType.FullName;
                this.ExceptionTypeShortName = exceptionType.Name;
            }
        }

        public VirtualPinPadApiError(
            string description,
            string errorCode)
        {
            this.Description = description;
            this.ErrorCode = errorCode;
            this.ExceptionMessage = string.Empty;
            this.ExceptionTypeFullName = string.Empty;
            this.ExceptionTypeShortName = string.Empty;
        }
        #endregion

        #region Properties

        #region Description

        [DataMember(Name = "description")]
        public string Description { get; set; }

        #endregion

        #region ErrorCode

        [DataMember(Name = "errorCode")]
        public string ErrorCode { get; set; }

        #endregion

        #region ExceptionMessage

        [DataMember(Name = "exceptionMessage")]
        public string ExceptionMessage { get; set; }

        #endregion

        #region ExceptionTypeFullName

        [DataMember(Name = "exceptionTypeFullName")]
        public string ExceptionTypeFullName { get; set; }

        #endregion

        #region ExceptionTypeShortName

        [DataMember(Name = "exceptionTypeShortName")]
        public string ExceptionTypeShortName { get; set; }

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Emits one line for each non-blank field and never includes ExceptionTypeShortName. With
        /// Description "Timeout" and all other fields empty, the result is "Description: Timeout"
        /// followed by a newline. With every field blank, the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(this.Description))
            {
                result.AppendLine($"Description: {this.Description}");
            }

            if (!string.IsNullOrWhiteSpace(this.ErrorCode))
            {
                result.AppendLine($"ErrorCode: {this.ErrorCode}");
            }

            if (!string.IsNullOrWhiteSpace(this.ExceptionMessage))
            {
                result.AppendLine($"Exception Message: {this.ExceptionMessage}");
            }

            if (!string.IsNullOrWhiteSpace(this.ExceptionTypeFullName))
            {
                result.AppendLine($"Exception Type: {this.ExceptionTypeFullName}");
            }

            return result.ToString();
        }

        #endregion

    }

    [Serializable]
    [DataContract(Name = "virtualPinPadApiResponse")]
    public class VirtualPinPadApiResponse<T>
    {
        #region Constructors

        /// <summary>
        /// Errors and Logs start as empty lists, so AddError and AddLog can append without a null
        /// check. Type reads unknown until a caller sets it.
        /// </summary>
        public VirtualPinPadApiResponse()
        {
            this.Type = "unknown";
            this.Errors = new List<VirtualPinPadApiError>();
            this.Logs = new List<string>();
        }

        #endregion

        #region Properties

        #region Errors

        [DataMember(Name = "errors")]
        public List<VirtualPinPadApiError> Errors { get; set; }

        #endregion

        #region HasErrors

        /// <summary>
        /// Computed from Errors on every read, so it cannot disagree with the list, and a null list
        /// counts as no errors. The empty setter lets a deserializer assign the member without
        /// error, and any incoming value is discarded.
        /// </summary>
        [DataMember(Name = "hasErrors")]
        public bool HasErrors {
            get
            {
                return (this.Errors != null && this.Errors.Count > 0);
            }
            set { }
        }
        #endregion

        #region Logs

        [DataMember(Name = "logs")]
        public List<string> Logs { get; set; }

        #endregion

        #region Result

        [DataMember(Name = "result")]
        public T Result { get; set; }

        #endregion

        #region Type

        [DataMember(Name = "type")]
        public string Type { get; set; }

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// A blank or whitespace description adds nothing and leaves HasErrors unchanged. The error
        /// code defaults to empty, and Errors must be non-null for Add to succeed.
        /// </summary>
        public void AddError(string description, string errorCode = "")
        {
            if (!string.IsNullOrWhiteSpace(description))
            {
                this.Errors.Add(new VirtualPinPadApiError(
                                    description,
                                    errorCode,
                                    string.Empty,
                                    null));
            }
        }

        /// <summary>
        /// Only a null exception is ignored. An empty description still adds an entry carrying the
        /// exception's message and type.
        /// </summary>
        public void AddError(Exception exception, string description = "", string errorCode = "")
        {
            if (exception != null)
            {
                this.Errors.Add(new VirtualPinPadApiError(
                                    description,
                                    errorCode,
                                    exception.Message,
                                    exception.GetType()));
            }
        }

        public void AddLog(string log)
        {
            this.Logs.Add(log);
        }

        /// <summary>
        /// Each error's ToString already ends in a newline and AppendLine adds another, so entries
        /// are separated by a blank line. With no errors the result is an empty string.
        /// </summary>
        public string ListErrors()
        {
            var message = new StringBuilder();
            if (this.HasErrors)
            {
                foreach (var error in this.Errors)
                {
                    message.AppendLine(error.ToString());
                }
            }

            return message.ToString();
        }
        #endregion

    }
}
