// Stand-in for ServiceStack (service model, filters, errors, helper extensions), written from this project's callers;
// not the real library. Members the served ServiceStack.Text package already has are not repeated here.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>Marks a request DTO and the type of its response.</summary>
    public interface IReturn { }

    public interface IReturn<T> : IReturn { }

    /// <summary>Base class of services. The host creates one per request through the container and sets
    /// Request/Response before calling Get/Post/Put/Delete/Patch/Any(TRequestDto).</summary>
    public abstract class Service : IRequiresRequest, IDisposable
    {
        public IRequest Request { get; set; }

        public IResponse Response => Request?.Response;

        public virtual void Dispose() { }
    }

    /// <summary>Request filter attribute on a service class or method (inherited). Lower Priority runs first;
    /// negative priorities run before the host's global request filters.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public abstract class RequestFilterAttribute : Attribute, IHasRequestFilter
    {
        protected RequestFilterAttribute() { }

        public int Priority { get; set; }

        public void RequestFilter(IRequest req, IResponse res, object requestDto) => Execute(req, res, requestDto);

        public abstract void Execute(IRequest req, IResponse res, object requestDto);
    }

    /// <summary>Response filter attribute; receives the response DTO. Ordering as for request filters.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public abstract class ResponseFilterAttribute : Attribute, IHasResponseFilter
    {
        protected ResponseFilterAttribute() { }

        public int Priority { get; set; }

        public void ResponseFilter(IRequest req, IResponse res, object response) => Execute(req, res, response);

        public abstract void Execute(IRequest req, IResponse res, object responseDto);
    }

    // ---- errors ----

    [DataContract]
    public class ResponseError
    {
        [DataMember(Order = 1)] public string ErrorCode { get; set; }
        [DataMember(Order = 2)] public string FieldName { get; set; }
        [DataMember(Order = 3)] public string Message { get; set; }
    }

    [DataContract]
    public class ResponseStatus
    {
        public ResponseStatus() { Errors = new List<ResponseError>(); }

        public ResponseStatus(string errorCode, string message = null) : this()
        {
            ErrorCode = errorCode;
            Message = message;
        }

        [DataMember(Order = 1)] public string ErrorCode { get; set; }
        [DataMember(Order = 2)] public string Message { get; set; }
        [DataMember(Order = 3)] public string StackTrace { get; set; }
        [DataMember(Order = 4)] public List<ResponseError> Errors { get; set; }
    }

    /// <summary>Default body written when an error is not turned into a response by any handler.</summary>
    [DataContract]
    public class ErrorResponse
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>The type the code's uncaught exception handlers register a handler for; nothing here throws it.</summary>
    public class WebServiceException : Exception { }

    // ---- extension helpers the callers use and ServiceStack.Text does not provide ----

    public static class AssertExtensions
    {
        /// <summary>Throws ArgumentNullException(varName) when obj is null; returns obj otherwise.</summary>
        public static T ThrowIfNull<T>(this T obj, string varName)
        {
            if (obj == null) throw new ArgumentNullException(varName ?? "object");
            return obj;
        }
    }

    public static class EnumerableStandInExtensions
    {
        public static void Each<T>(this IEnumerable<T> values, Action<T> action)
        {
            if (values == null) return;
            foreach (var value in values) action(value);
        }

        /// <summary>First element that is not default(T), or default(T).</summary>
        public static T FirstNonDefault<T>(this IEnumerable<T> values)
        {
            if (values == null) return default(T);
            var comparer = EqualityComparer<T>.Default;
            foreach (var value in values)
                if (!comparer.Equals(value, default(T))) return value;
            return default(T);
        }
    }

    public static class RequestStandInExtensions
    {
        /// <summary>The value of a request header (case-insensitive), or null.</summary>
        public static string GetHeader(this IRequest request, string headerName) => request?.Headers?[headerName];

        /// <summary>Serializes <paramref name="dto"/> as <paramref name="contentType"/> (JSON, XML, or text) into the response.</summary>
        public static void WriteToResponse(this IResponse response, object dto, string contentType)
        {
            if (response == null || response.IsClosed) return;
            if (!string.IsNullOrEmpty(contentType)) response.ContentType = contentType;
            response.Dto = dto;
            response.Write(Host.ContentTypes.Serialize(dto, contentType ?? response.ContentType));
        }

        /// <summary>Sends the response and stops further processing of the request.</summary>
        public static void EndRequest(this IResponse response, bool skipHeaders = false) => response?.Close();
    }
}

namespace ServiceStack.Serialization
{
    /// <summary>One value that could not be bound to a request DTO property. The host throws a
    /// System.Runtime.Serialization.SerializationException whose Data["errors"] is a List&lt;RequestBindingError&gt;.</summary>
    public class RequestBindingError
    {
        public string PropertyName { get; set; }
        public string PropertyValueString { get; set; }
        public Type PropertyType { get; set; }
    }
}

// Namespaces the callers import without using any of their members.
namespace ServiceStack.Logging { internal static class NamespaceMarker { } }
namespace ServiceStack.Model { internal static class NamespaceMarker { } }
namespace ServiceStack.Configuration { internal static class NamespaceMarker { } }
namespace ServiceStack.IO { internal static class NamespaceMarker { } }
