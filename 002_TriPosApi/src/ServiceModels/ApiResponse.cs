using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The known types let the data contract serializer handle the nested error, warning and log
    /// objects.
    /// </summary>
    [DataContract(Name = "apiResponse")]
    [KnownType(typeof(ApiWarning))]
    [KnownType(typeof(ApiError))]
    [KnownType(typeof(Logs))]
    public class ApiResponse : ILoggingResponse
    {
        /// <summary>
        /// This is the HTTP request (not to be confused with the ISO request).  Any request-specific information should be obtained 
        /// from the <see cref="RequestContext"/>.
        /// </summary>
        protected readonly IRequest WebRequest;

        #region Constructors

        /// <summary>
        /// With no request, link builders in subclasses receive a null request.
        /// </summary>
        public ApiResponse()
            : this(null)
        {
        }

        /// <summary>
        /// The lists are created here so the Add methods never need null checks, unless a caller
        /// replaces them through the setters.
        /// </summary>
        public ApiResponse(IRequest webRequest)
        {
            Type = "unknown";
            Errors = new List<ApiError>();
            Logs = new Logs();
            Warnings = new List<ApiWarning>();
            WebRequest = webRequest;
        }

        #endregion Constructors

        #region Overridden Functions

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <value>The errors.</value>
        [DataMember(Name = "_errors")]
        [Description("A list of errors that occurred.")]
        public List<ApiError> Errors { get; set; }

        /// <summary>
        /// Computed from Errors; the empty setter only lets the serializer read the value back
        /// without failing.
        /// </summary>
        [DataMember(Name = "_hasErrors")]
        [Description("Indicates if there are errors.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "5", DefaultParam = "")]
        public bool HasErrors
        {
            get { return Errors != null && Errors.Count > 0; }
            set {}
        }

        /// <summary>
        /// Gets the links.
        /// </summary>
        /// <value>The links.</value>
        [DataMember(Name = "_links")]
        [Description("A list of resource links")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "", DefaultParam = "")]
        public IEnumerable<ApiLink> Links
        {
            // Links are rebuilt on every read, so they reflect the response state at serialization
            // time.
            get
            {
                return GetApiLinks();
            }
        }
        /// <summary>
        /// Gets or sets the logs.
        /// </summary>
        /// <value>The logs.</value>
        [DataMember(Name = "_logs")]
        [Description("A list of log entries detailing what happened during the request. Ideally only used during development or troubleshooting as this can be quite verbose.")]
        public List<string> Logs { get; set; }

        /// <summary>
        /// Gets or sets the type of object stored in the result.
        /// </summary>
        /// <value>The type.</value>
        [DataMember(Name = "_type")]
        [Description("The type of object held in the result.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "100", DefaultParam = "")]
        public string Type { get; set; }

        /// <summary>
        /// Gets the warnings.
        /// </summary>
        /// <value>The warnings.</value>
        [DataMember(Name = "_warnings")]
        [Description("A list of warnings that occurred.")]
        public List<ApiWarning> Warnings { get; set; }

        /// <summary>
        /// Adds the error.
        /// </summary>
        /// <param name="description">Description.</param>
        /// <param name="errorCode">Error code.</param>
        public void AddError(string description, string errorCode = "")
        {
            // Blank descriptions are dropped silently.
            if (string.IsNullOrWhiteSpace(description)) return;

            Errors.Add(new ApiError(description, errorCode, string.Empty, null));
        }

        /// <summary>
        /// Adds the error.
        /// </summary>
        /// <param name="status">Status.</param>
        public void AddError(ResponseStatus status)
        {
            // A status with a blank message is ignored in full, including its field errors; a null
            // status throws.
            if (string.IsNullOrWhiteSpace(status.Message)) return;

            Errors.Add(new ApiError(status.Message, status.ErrorCode, status.Message, status.ErrorCode, status.ErrorCode));

            // Each field error becomes its own entry, with the field name placed in the developer
            // message.
            foreach (var error in status.Errors)
            {
                Errors.Add(new ApiError(error.FieldName, error.ErrorCode, error.Message, error.ErrorCode, error.ErrorCode));
            }
        }

        /// <summary>
        /// Adds the error.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <param name="description">Description.</param>
        /// <param name="errorCode">Error code.</param>
        public void AddError(Exception exception, string description = "", string errorCode = "")
        {
            if (exception != null)
            {
                // Each inner exception becomes its own error using its full ToString as the
                // developer message, and the caller's description is not used.
                if (exception is AggregateException)
                {
                    foreach (Exception innerException in ((AggregateException)exception).InnerExceptions)
                    {
                        Errors.Add(new ApiError(innerException.ToString(), errorCode, innerException.Message, innerException.GetType()));
                    }
                }
                else
                {
                    Errors.Add(new ApiError(description, errorCode, exception.Message, exception.GetType()));
                }
            }
            else
            {
                // With no exception, the call falls back to the description-only overload, so a
                // blank description adds nothing.
                AddError(description, errorCode);
            }
        }

        /// <summary>
        /// Adds the log.
        /// </summary>
        /// <param name="log">Log.</param>
        public void AddLog(string log)
        {
            Logs.Add(log);
        }

        /// <summary>
        /// Adds the warning.
        /// </summary>
        /// <param name="message">Message.</param>
        public void AddWarning(string message)
        {
            // The same text is used as both the user message and the developer message.
            AddWarning(message, message);
        }

        /// <summary>
        /// Adds the warning.
        /// </summary>
        /// <param name="userMessage">User message.</param>
        /// <param name="developerMessage">Developer message.</param>
        public void AddWarning(string userMessage, string developerMessage)
        {
            Warnings.Add(new ApiWarning(userMessage, developerMessage));
        }

        /// <summary>
        /// Lists the errors.
        /// </summary>
        /// <returns>The errors.</returns>
        public string ListErrors()
        {
            StringBuilder stringVar = new StringBuilder();

            // One block per error, separated by blank lines, because each error's text already
            // ends with a newline.
            if (HasErrors)
            {
                foreach (ApiError error in Errors)
                {
                    stringVar.AppendLine(error.ToString());
                }
            }

            return stringVar.ToString();
        }

        /// <summary>
        /// The base response offers no links; subclasses override this method.
        /// </summary>
        protected virtual IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>();
        }

        #endregion Overridden Functions
    }
}
