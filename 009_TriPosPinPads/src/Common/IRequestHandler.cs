using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TriPos.PinPads.Common
{
    /// <summary>
    /// Send and wait operations on a pin pad. Typed replies parse into T, and a send without a
    /// reply returns whether it was written.
    /// </summary>
    public interface IRequestHandler
    {
        /// <summary>
        ///     Sends the request asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="requestHasResponse">The request has response.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns><typeparamref name="T"/></returns>
        Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, int timeout, CancellationToken cancellationToken) where T : class, IResponse, new();

        /// <summary>
        ///     Sends the request asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="requestHasResponse">The request has response.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>
        ///     <typeparamref name="T" />
        /// </returns>
        Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, CancellationToken cancellationToken) where T : class, IResponse, new();

        /// <summary>
        ///     Sends the request asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="requestHasResponse">The request has response.</param>
        /// <returns>
        ///     <typeparamref name="T" />
        /// </returns>
        Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse) where T : class, IResponse, new();

        /// <summary>
        ///     Sends the request asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="requestHasResponse">The request has response.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>
        ///     <typeparamref name="T" />
        /// </returns>
        Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, int timeout) where T : class, IResponse, new();
        /// <summary>
        ///     Sends the request asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <exception cref="System.TimeoutException">Failed to received ACK from: {request}</exception>
        Task<bool> SendRequestAsync(IRequest request, CancellationToken cancellationToken);

        /// <summary>
        ///     Sends the request asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>
        /// </returns>
        Task<bool> SendRequestAsync(IRequest request);

        /// <summary>
        ///     Waits for response asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="timeOut">The time out.</param>
        /// <returns>
        ///     <typeparamref name="T" />
        /// </returns>
        Task<T> WaitForResponseAsync<T>(int timeOut) where T : class, IResponse, new();

        /// <summary>
        ///     Waits for response asynchronous.
        /// </summary>
        /// <param name="responseTypes">The response types.</param>
        /// <param name="timeOut">The time out.</param>
        /// <returns>
        ///     The first response that parses the received packet.
        /// </returns>
        Task<IResponse> WaitForResponseAsync(IEnumerable<Type> responseTypes, int timeOut);
    }
}
