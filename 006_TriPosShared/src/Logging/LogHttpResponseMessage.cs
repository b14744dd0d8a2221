using System.Net.Http;
using System.Net.Http.Headers;

namespace TriPos.Shared.Logging
{
    public class LogHttpResponseMessage
    {
        public LogHttpResponseMessage(HttpResponseMessage responseMessage)
        {
            // A response can arrive without its request; RequestMessage then stays null.
            if (responseMessage.RequestMessage != null) RequestMessage = new LogHttpRequestMessage(responseMessage.RequestMessage);

            // Read data out of the response message before logging, just to be consistent with LogHttpRequestMessage and to
            // guard against any possible disposal issues, since we call ReadAsStringAsync above on the request.
            Content = responseMessage.Content?.ReadAsStringAsync().Result ?? "";
            Headers = responseMessage.Headers.Filter().ToContent();
            ReasonPhrase = responseMessage.ReasonPhrase;
            // The status is stored as a plain number, so codes outside the HttpStatusCode enum
            // still log as numbers.
            StatusCode = (int) responseMessage.StatusCode;
            Version = responseMessage.Version.ToString();
        }

        public string Content { get; }

        public string Headers { get; }

        public string ReasonPhrase { get; }

        /// <summary>
        /// Typed as object but only ever set to a LogHttpRequestMessage or left null.
        /// </summary>
        public object RequestMessage { get; }

        public int StatusCode { get; }

        public string Version { get; }
    }
}
