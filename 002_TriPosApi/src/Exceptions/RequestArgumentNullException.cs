namespace TriPos.Api.Exceptions
{
    using System;

    /// <summary>
    /// The type that represents the exception that is thrown when the  argument is null
    /// </summary>
    [Serializable]
    internal class RequestArgumentNullException : ArgumentNullException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="RequestArgumentNullException"/>.
        /// </summary>
        /// <param name="message">The message that describes the purpose of the exception</param>
        public RequestArgumentNullException(string message)
            : base(message)
        {
        }
    }
}
