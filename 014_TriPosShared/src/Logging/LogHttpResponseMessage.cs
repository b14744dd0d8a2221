/*
 * Snapshots an HTTP response for logging the same way the request snapshot does, and nests a
 * request snapshot when the response still references its request, so one entry holds both sides.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace TriPos.Shared.Logging
{
    public class LogHttpResponseMessage
    {
        public LogHttpResponseMessage(HttpResponseMessage responseMessage)
        {
            // RequestMessage stays null when the response carries no request.
            if (responseMessage.RequestMessage != null) { RequestMessage = new LogHttpRequestMessage(responseMessage.RequestMessage); }
            Content = responseMessage.Content?.ReadAsStringAsync().Result ?? "";
            Headers = responseMessage.Headers.Filter().ToContent();
            ReasonPhrase = responseMessage.ReasonPhrase;
            // Stored as the number, so NotFound becomes 404.
            StatusCode = (int)responseMessage.StatusCode;
            Version = responseMessage.Version.ToString();
        }
        public string Content { get; }
        public string Headers { get; }
        public string ReasonPhrase { get; }
        public object RequestMessage { get; }
        public int StatusCode { get; }
        public string Version { get; }
    }
}
