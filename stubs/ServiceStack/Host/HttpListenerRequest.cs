// Stand-in for ServiceStack (IRequest/IResponse over System.Net.HttpListener), written from this project's callers;
// not the real library.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using ServiceStack.Web;

namespace ServiceStack.Host
{
    public class ListenerRequest : IRequest
    {
        private readonly HttpListenerRequest request;
        private string rawBody;

        public ListenerRequest(HttpListenerContext context, ListenerResponse response)
        {
            request = context.Request;
            Response = response;
            Headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.Headers.AllKeys) Headers.Add(key, request.Headers.Get(key));
            QueryString = RequestBinder.ParseQueryString(request.Url.Query);
            PathInfo = request.Url.AbsolutePath;
        }

        public NameValueCollection Headers { get; }
        public NameValueCollection QueryString { get; }
        public IResponse Response { get; }
        public object Dto { get; set; }
        public string OperationName { get; set; }
        public string RawUrl => request.RawUrl;
        public string AbsoluteUri => request.Url.AbsoluteUri;
        /// <summary>
        /// PathInfo keeps the whole absolute path, including any HandlerFactoryPath prefix, which
        /// MatchRoute strips itself. ServiceStack's PathInfo leaves that prefix out.
        /// </summary>
        public string PathInfo { get; }
        public string Verb => request.HttpMethod.ToUpperInvariant();
        public string ContentType => request.ContentType;
        public string ResponseContentType { get; set; }
        public string[] AcceptTypes => request.AcceptTypes;
        public string UserHostAddress => request.RemoteEndPoint?.Address.ToString();
        public bool IsLocal => request.IsLocal;
        public bool IsSecureConnection => request.IsSecureConnection;

        public string GetRawBody()
        {
            if (rawBody != null) return rawBody;
            if (!request.HasEntityBody) return rawBody = string.Empty;
            using (var reader = new StreamReader(request.InputStream, BodyEncoding()))
                return rawBody = reader.ReadToEnd();
        }

        /// <summary>The charset named in Content-Type, UTF-8 otherwise.</summary>
        private Encoding BodyEncoding()
        {
            var contentType = request.ContentType ?? string.Empty;
            var at = contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return Encoding.UTF8;
            try { return Encoding.GetEncoding(contentType.Substring(at + 8).Split(';')[0].Trim(' ', '"')); }
            catch (ArgumentException) { return Encoding.UTF8; }
        }

        public override string ToString() => Verb + " " + RawUrl;
    }

    /// <summary>Buffers status, headers and body; everything is sent in one go by Close().</summary>
    public class ListenerResponse : IResponse
    {
        private readonly HttpListenerResponse response;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly MemoryStream body = new MemoryStream();

        public ListenerResponse(HttpListenerContext context)
        {
            response = context.Response;
        }

        public int StatusCode { get; set; } = 200;
        public string StatusDescription { get; set; }
        public string ContentType { get; set; }
        public object Dto { get; set; }
        public bool IsClosed { get; private set; }
        public bool HasBody => body.Length > 0;

        public void AddHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name) || value == null) return;
            if (name.Equals(HttpHeaders.ContentType, StringComparison.OrdinalIgnoreCase)) ContentType = value;
            else headers[name] = value;
        }

        public string GetHeader(string name) => name != null && headers.TryGetValue(name, out var v) ? v : null;

        /// <summary>
        /// Write only appends to an in-memory buffer, and nothing reaches the client before Close.
        /// ServiceStack's listener response writes to the output stream as it goes.
        /// </summary>
        public void Write(string text)
        {
            if (IsClosed || string.IsNullOrEmpty(text)) return;
            var bytes = Encoding.UTF8.GetBytes(text);
            body.Write(bytes, 0, bytes.Length);
        }

        public void Close()
        {
            if (IsClosed) return;
            IsClosed = true;
            try
            {
                response.StatusCode = StatusCode;
                if (!string.IsNullOrEmpty(StatusDescription))
                {
                    try { response.StatusDescription = StatusDescription.Replace('\r', ' ').Replace('\n', ' '); }
                    catch (ArgumentException) { /* keep the default reason phrase */ }
                }
                foreach (var h in headers)
                {
                    try { response.Headers[h.Key] = h.Value; }
                    catch (ArgumentException) { response.AddHeader(h.Key, h.Value); }
                }
                if (ContentType != null) response.ContentType = ContentType;
                response.ContentLength64 = body.Length;
                if (body.Length > 0) response.OutputStream.Write(body.GetBuffer(), 0, (int)body.Length);
            }
            finally
            {
                try { response.Close(); } catch (Exception) { /* client went away */ }
            }
        }
    }
}
