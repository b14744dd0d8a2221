/*
 * Snapshots an outgoing HTTP request into plain strings for logging: the body is read
 * synchronously, and the request headers are masked with Filter and then flattened by ToContent
 * into name=values pairs joined by ampersands.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace TriPos.Shared.Logging
{
    public class LogHttpRequestMessage
    {
        public LogHttpRequestMessage(HttpRequestMessage requestMessage)
        {
            // Blocks on .Result to read the body; a request without content logs an empty string.
            Content = requestMessage.Content?.ReadAsStringAsync().Result ?? "";
            // Only message headers are captured; content headers such as Content-Type live on
            // Content.Headers and are not included.
            Headers = requestMessage.Headers.Filter().ToContent();
            Method = requestMessage.Method.Method;
            RequestUrl = requestMessage.RequestUri.AbsoluteUri;
            Version = requestMessage.Version.ToString();
        }
        public string Content { get; }
        public string Headers { get; }
        public string Method { get; }
        public string RequestUrl { get; }
        public string Version { get; }
    }
}
