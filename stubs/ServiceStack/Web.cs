// Stand-in for ServiceStack (request/response abstractions), written from this project's callers; not the real library.
using System.Collections.Specialized;

namespace ServiceStack.Web
{
    /// <summary>The HTTP request as seen by services, filters and exception handlers.</summary>
    public interface IRequest
    {
        /// <summary>Request headers (case-insensitive names). Filters may add to it.</summary>
        NameValueCollection Headers { get; }
        NameValueCollection QueryString { get; }
        IResponse Response { get; }
        /// <summary>The bound request DTO (null until binding has run).</summary>
        object Dto { get; set; }
        /// <summary>Path and query as received, e.g. "/api/v1/sale?x=1".</summary>
        string RawUrl { get; }
        string AbsoluteUri { get; }
        string Verb { get; }
        string ContentType { get; }
        /// <summary>The content type the response will be serialized as (settable by filters).</summary>
        string ResponseContentType { get; set; }
        string[] AcceptTypes { get; }
        string UserHostAddress { get; }
        bool IsLocal { get; }
        bool IsSecureConnection { get; }
        /// <summary>The request body as text (read once and cached, so it can be read again).</summary>
        string GetRawBody();
    }

    /// <summary>The HTTP response. Output is buffered and sent when the request ends (or on Close()).</summary>
    public interface IResponse
    {
        int StatusCode { get; set; }
        string StatusDescription { get; set; }
        string ContentType { get; set; }
        /// <summary>The response DTO, once known.</summary>
        object Dto { get; set; }
        bool IsClosed { get; }
        void AddHeader(string name, string value);
        string GetHeader(string name);
        void Write(string text);
        /// <summary>Sends what has been written and ends the request: no later stage of the pipeline runs.</summary>
        void Close();
    }

    /// <summary>Name/value collection abstraction (kept for callers that extend it).</summary>
    public interface INameValueCollection
    {
        string[] AllKeys { get; }
        string[] GetValues(string name);
    }

    public interface IHasRequestFilter
    {
        int Priority { get; }
        void RequestFilter(IRequest req, IResponse res, object requestDto);
    }

    public interface IHasResponseFilter
    {
        int Priority { get; }
        void ResponseFilter(IRequest req, IResponse res, object response);
    }

    public interface IRequiresRequest
    {
        IRequest Request { get; set; }
    }
}
