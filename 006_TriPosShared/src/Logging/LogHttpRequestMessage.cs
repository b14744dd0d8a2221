using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace TriPos.Shared.Logging
{
    public class LogHttpRequestMessage
    {
        public LogHttpRequestMessage(HttpRequestMessage requestMessage)
        {
            // Read data out of the request message before logging to avoid issues disposing the original request
            // message once is sent or otherwise used.
            Content = requestMessage.Content?.ReadAsStringAsync().Result ?? "";
            // Headers go through Filter before ToContent, so the logged text holds only what
            // Filter keeps.
            Headers = requestMessage.Headers.Filter().ToContent();
            Method = requestMessage.Method.Method;
            // Throws if RequestUri is null; this constructor expects a request that already has an
            // address.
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
