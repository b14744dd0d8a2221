/*
 * Sends requests to a pin pad through an IPinPadTransport and parses its replies into response
 * objects. The typed SendRequestAsync overloads all end in the one taking a timeout and a token,
 * filling in NonUserInputTimeout and CancellationToken.None; that overload writes the request and
 * reads one reply in a single transport call. WaitForResponseAsync only reads a packet, and the
 * untyped SendRequestAsync only writes. Timeouts are logged and rethrown, and a request that fails
 * Validate is never sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Responses;
using TriPos.Shared.Logging;
using System.Threading;

namespace TriPos.PinPads.Common
{
    public class RequestHandler : IRequestHandler
    {
        /// <summary>
        /// Used by the overloads that take no timeout and as the default for the multi-type
        /// WaitForResponseAsync.
        /// </summary>
        private const int NonUserInputTimeout = 10000;
        private readonly IPinPadTransport _pinPadTransport;

        public RequestHandler(IPinPadTransport transport)
        {
            _pinPadTransport = transport;
        }

        public async Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse) where T : class, IResponse, new()
        {
            var response = await SendRequestAsync(requestHasResponse, NonUserInputTimeout).ConfigureAwait(false);

            return response;
        }

        public async Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, CancellationToken cancellationToken) where T : class, IResponse, new()
        {
            var response = await SendRequestAsync(requestHasResponse, NonUserInputTimeout, cancellationToken).ConfigureAwait(false);

            return response;
        }

        public async Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, int timeout) where T : class, IResponse, new()
        {
            var response = await SendRequestAsync(requestHasResponse, timeout, CancellationToken.None).ConfigureAwait(false);

            return response;
        }

        public async Task<T> SendRequestAsync<T>(IRequestHasResponse<T> requestHasResponse, int timeout, CancellationToken cancellationToken) where T : class, IResponse, new()
        {
            // The response exists before validation, so an invalid request returns an unparsed
            // response and nothing is sent.
            var response = requestHasResponse.CreateTypeResponse();
            if (!requestHasResponse.Validate())
            {
                return response;
            }

            var request = requestHasResponse.CreateRequest();

            try
            {
                // One transport call writes the request and reads the reply packet; the result of
                // ParseResponse is ignored, so a reply that fails to parse still returns this
                // response.
                var receivedPacket = await _pinPadTransport.WriteReadPacketAsync(request, timeout, cancellationToken).ConfigureAwait(false);
                response.ParseResponse(receivedPacket);
            }
            catch (TimeoutException timeoutException)
            {
                // Only timeouts are logged; the exception is rethrown, and other exceptions pass
                // through unlogged.
                Log.Logger.Error($"Failed to received response from: {requestHasResponse}", timeoutException);
                throw;
            }

            return response;
        }

        public async Task<T> WaitForResponseAsync<T>(int timeOut) where T : class, IResponse, new()
        {
            // Creating the response with new T() is why these methods require a parameterless
            // constructor.
            var response = new T();
            try
            {
                var receivedPacket = await _pinPadTransport.ReadPacketAsync(timeOut, true).ConfigureAwait(false);
                response.ParseResponse(receivedPacket);
            }
            catch (TimeoutException timeoutException)
            {
                Log.Logger.Error($"Failed to received response: {response.GetType()}", timeoutException);
                throw;
            }

            return response;
        }

        /// <summary>
        /// The NonUserInputTimeout default applies only when called through a RequestHandler
        /// reference; the IRequestHandler signature has no default.
        /// </summary>
        public async Task<IResponse> WaitForResponseAsync(IEnumerable<Type> responseTypes, int timeOut = NonUserInputTimeout)
        {
            // All types are checked up front; a single type that does not implement IResponse
            // rejects the call before anything is read.
            if (responseTypes.Any(responseType => !responseType.GetInterfaces().Contains(typeof(IResponse))))
            {
                throw new ArgumentException("Invalid type was passed to Request handler : " + string.Join(", ", responseTypes));
            }

            // Listed types are instantiated with their parameterless constructors before the read;
            // their order decides which parser tries first.
            var responseObjects = responseTypes.Select(responseType => responseType.IsInstanceOfType(typeof(IResponse)) == false ? Activator.CreateInstance(responseType) as IResponse : null).ToList();

            try
            {
                var responseStream = await _pinPadTransport.ReadPacketAsync(timeOut, true).ConfigureAwait(false);

                // Only one packet is read; instances are tried in list order and the first whose
                // ParseResponse returns true is returned. With two types where only the second
                // parses the packet, the first returns false and the second instance is returned.
                foreach (var iResponse in responseObjects)
                {
                    if (!iResponse.ParseResponse(responseStream))
                    {
                        continue;
                    }

                    return iResponse;
                }
            }
            catch (TimeoutException timeoutException)
            {
                Log.Logger.Error($"Failed to received response int time: {string.Join(", ", responseTypes.Select(x => x.ToString()))}", timeoutException);
                throw;
            }

            // No type parsed the packet, so UnexpectedResponse is returned rather than an
            // exception.
            return new UnexpectedResponse();
        }

        public async Task<bool> SendRequestAsync(IRequest request)
        {
            var result = await SendRequestAsync(request, CancellationToken.None);

            return result;
        }

        public async Task<bool> SendRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            // An invalid request is not sent and gives false; true means the transport write, with
            // WaitForAck passed on, finished without throwing.
            if (!request.Validate())
            {
                return false;
            }

            var requestToSend = request.CreateRequest();

            try
            {
                await _pinPadTransport.WritePacketAsync(requestToSend, request.WaitForAck, cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (TimeoutException timeoutException)
            {
                Log.Logger.Error($"Failed to received ACK from: {request}", timeoutException);
                throw;
            }
        }
    }
}
