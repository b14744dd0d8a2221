namespace TriPos.PinPads.Common

{
    /// <summary>
    /// A response interface to be implemented by all responses.
    /// </summary>
    public interface IResponse
    {
        /// <summary>
        /// A flag that indictes whether an error has occured.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Gets or sets an <see cref="string"/> that will contain an appropriate error message
        /// when <see cref="HasError"/> is <b>true</b>.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// A flag that indicates whether the response completed successfully.
        /// </summary>
        bool Successful { get; }

        /// <summary>
        /// Parses the response.
        /// </summary>
        /// <param name="response">The response to parse.</param>
        /// <returns>true if the response is successfull</returns>
        bool ParseResponse(byte[] response);
    }
}
