namespace TriPos.Api.Exceptions
{
    using System;

    /// <summary>
    /// The type that represent a feature not supported exception for an invalid service operation request.
    /// </summary>
    [Serializable]
    internal class FeatureNotSupportedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FeatureNotSupportedException"/>.
        /// </summary>
        /// <param name="message">The message that describes the purpose of the exception</param>
        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }
}
