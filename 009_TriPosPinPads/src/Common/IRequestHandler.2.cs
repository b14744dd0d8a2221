using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TriPos.PinPads.Common
{
    /// <summary>
    /// A high level interface used to send and receive data to and from a card reader
    /// or another software module.
    /// </summary>
    public interface IRequestHandler
    {
        /// <summary>
        /// T needs a parameterless constructor so a response can be built before parsing.
        /// </summary>
        Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse)
            where T : class, IResponse, new();

        Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, CancellationToken cancellationToken)
            where T : class, IResponse, new();

        /// <summary>
        /// timeOutMs limits the wait for a response, in milliseconds.
        /// </summary>
        Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, int timeOutMs)
            where T : class, IResponse, new();

        /// <summary>
        /// Either the timeout or the token can end the wait, whichever happens first.
        /// </summary>
        Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, int timeOutMs, CancellationToken cancellationToken)
            where T : class, IResponse, new();

        /// <summary>
        /// Waits for response for te specificied timeOut passd
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="timeOut">Wait time out</param>
        Task<T> WaitForResponseAsync<T>(int timeOut)
            where T : class, IResponse, new();

        /// <summary>
        /// Waits for response for te specificied timeOut passd
        /// </summary>
        /// <param name="responseTypes">Expected response</param>
        /// <param name="timeOutMs">Wait time out</param>
        Task<IResponse> WaitForResponseAsync(IEnumerable<System.Type> responseTypes, int timeOutMs);

        /// <summary>
        /// Sends request and returns back whether it was successful. Supply a new request and send it.  No response object is passed.
        /// </summary>
        /// <param name="request">An instance of a request</param>
        /// <returns>bool</returns>
        Task<bool> SendRequestAsync(IRequest request);

        /// <summary>
        /// Sends request and returns back whether it was successful. Supply a new request and send it.  No response object is passed.
        /// </summary>
        /// <param name="request">An instance of a request</param>
        /// <param name="cancellationToken">A cancellation token that can cancel the task.</param>
        /// <returns>bool</returns>
        Task<bool> SendRequestAsync(IRequest request, CancellationToken cancellationToken);
    }
}
