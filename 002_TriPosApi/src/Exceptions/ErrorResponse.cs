namespace TriPos.Api.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// The type that represents the error information.
    /// </summary>
    [XmlRoot("errorResponse")]
    [DataContract(Name = "errorResponse")]
    public class ErrorResponse
    {
        /// <summary>
        /// Gets or sets the exception type of the error.
        /// </summary>
        [DataMember(Name = "exceptionType")]
        [XmlElement("exceptionType")]
        public string ExceptionType { get; set; }

        /// <summary>
        /// Gets or sets the exception message of the error.
        /// </summary>
        [DataMember(Name = "exceptionMessage")]
        [XmlElement("exceptionMessage")]
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Populates the types and messages from a given exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public void PopulateWithExceptionDetails(Exception exception)
        {
            // The full type name, with namespace, is what clients see in exceptionType.
            this.ExceptionType = exception.GetType().FullName;
            // Only the top-level message is exposed; inner exceptions and the stack trace are not
            // included.
            this.ExceptionMessage = exception.Message;
        }
    }
}
