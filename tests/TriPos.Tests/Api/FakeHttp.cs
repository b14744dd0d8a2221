/*
 * Holds an HTTP request and response in memory, for driving filters, validators and handlers
 * without a server. Each request builds its own response, headers and query are collections the
 * caller fills, and the response keeps added headers in a dictionary and Close as a flag while
 * dropping written text.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using ServiceStack.Web;

namespace TriPos.Tests.Api
{
    /// <summary>
    /// An HTTP request and response held in memory, for the filters and handlers that take them.
    /// </summary>
    public class FakeRequest : IRequest
    {
        public FakeRequest()
        {
            Response = new FakeResponse();
        }

        /// <summary>
        /// NameValueCollection's default constructor compares names case-insensitively, matching
        /// how headers are looked up.
        /// </summary>
        public NameValueCollection Headers { get; } = new NameValueCollection();
        public NameValueCollection QueryString { get; } = new NameValueCollection();
        public IResponse Response { get; }
        public object Dto { get; set; }
        public string RawUrl { get; set; } = "/api/v1/sale";
        public string AbsoluteUri { get; set; } = "http://127.0.0.1:8080/api/v1/sale";
        public string Verb { get; set; } = "POST";
        public string ContentType { get; set; } = "application/json";
        public string ResponseContentType { get; set; }
        public string[] AcceptTypes { get; set; } = new string[0];
        public string UserHostAddress { get; set; } = "127.0.0.1";
        /// <summary>
        /// IsSecureConnection stays false unless set, so a request counts as plain HTTP by default.
        /// </summary>
        public bool IsLocal { get; set; }
        public bool IsSecureConnection { get; set; }
        public string Body { get; set; } = string.Empty;
        public string GetRawBody() => Body;
    }

    public class FakeResponse : IResponse
    {
        public int StatusCode { get; set; } = 200;
        public string StatusDescription { get; set; }
        public string ContentType { get; set; }
        public object Dto { get; set; }
        public bool IsClosed { get; private set; }
        public Dictionary<string, string> AddedHeaders { get; } = new Dictionary<string, string>();
        /// <summary>
        /// Indexer assignment, so a repeated name replaces the earlier value instead of throwing.
        /// </summary>
        public void AddHeader(string name, string value) => AddedHeaders[name] = value;
        public string GetHeader(string name) => AddedHeaders.TryGetValue(name, out var value) ? value : null;
        /// <summary>
        /// Text is discarded; only status, Dto, headers and IsClosed can be observed.
        /// </summary>
        public void Write(string text) { }
        public void Close() => IsClosed = true;
    }
}
