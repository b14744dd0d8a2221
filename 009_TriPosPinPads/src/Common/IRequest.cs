namespace TriPos.PinPads.Common
{
    /// <summary>
    /// A request interface to be implemented by all requests
    /// </summary>
    public interface IRequest
    {
        /// <summary>
        /// Set this flag to control to ack wait
        /// </summary>
        bool WaitForAck { get; set; }

        /// <summary>
        /// Creates the request bytes.
        /// </summary>
        /// <returns>byte[]</returns>
        byte[] CreateRequest();

        /// <summary>
        /// Check the request before CreateRequest serialises it to bytes.
        /// </summary>
        bool Validate();
    }

    /// <summary>
    /// Lets the handler build an untyped response for a request.
    /// </summary>
    public interface IRequestHasResponse : IRequest
    {
        IResponse CreateResponse();
    }

    /// <summary>
    /// T is covariant, so a request for a derived response can stand where a base response type is
    /// expected.
    /// </summary>
    public interface IRequestHasResponse<out T> : IRequestHasResponse, IRequest
        where T : class, IResponse
    {
        /// <summary>
        /// Gives the typed response that the handler fills from the device reply.
        /// </summary>
        T CreateTypeResponse();
    }

   /// <summary>
   /// Interface to contoll Request to return options and to specify build options for requests
   /// </summary>
    public interface IRequestReturnsOptions
    {
        /// <summary>
        /// Gives the options text for requests that build their own options.
        /// </summary>
        string BuildRequestOptions();
    }
}
