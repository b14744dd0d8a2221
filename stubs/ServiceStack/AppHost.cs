// Stand-in for ServiceStack (app host contracts and plug-ins), written from this project's callers; not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using Funq;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>Turns an exception thrown by a service into the response DTO to send (null = not handled).</summary>
    public delegate object HandleServiceExceptionDelegate(IRequest httpReq, object request, Exception ex);

    /// <summary>Handles an exception thrown outside a service (binding, filters, routing); normally writes and ends the response.</summary>
    public delegate void HandleUncaughtExceptionDelegate(IRequest httpReq, IResponse httpRes, string operationName, Exception ex);

    public interface IPlugin
    {
        void Register(IAppHost appHost);
    }

    public class AppHostConfig
    {
        /// <summary>Headers added to every response (before the pipeline runs, so code can still override them).</summary>
        public Dictionary<string, string> GlobalResponseHeaders { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Path prefix the routes are mounted under, without slashes ("api" serves "/v1/sale" at "/api/v1/sale").
        /// Empty = no prefix.</summary>
        public string HandlerFactoryPath { get; set; } = "api";

        /// <summary>Response format used when neither ?format=, Accept nor Content-Type asks for XML or JSON.</summary>
        public string DefaultContentType { get; set; } = MimeTypes.Json;

        /// <summary>When true, default error bodies include the stack trace.</summary>
        public bool DebugMode { get; set; }
    }

    public interface IAppHost
    {
        AppHostConfig Config { get; }
        Container Container { get; }
        List<IPlugin> Plugins { get; }
        /// <summary>Run for every request before routing (the CORS feature answers OPTIONS here).</summary>
        List<Action<IRequest, IResponse>> PreRequestFilters { get; }
    }

    /// <summary>Access to the running app host and its container from code that has no reference to it.</summary>
    public static class HostContext
    {
        public static IAppHost AppHost { get; internal set; }

        /// <summary>Resolves T from the app host's container; throws if the host is not initialised or T is not registered.</summary>
        public static T Resolve<T>()
        {
            if (AppHost == null) throw new InvalidOperationException("The app host has not been initialised (call Init()).");
            return AppHost.Container.Resolve<T>();
        }
    }

    /// <summary>Cross-origin resource sharing. allowedOriginWhiteList "*" (or empty) allows any origin; otherwise a comma or
    /// semicolon separated list of origins, each echoed back only when it is the request's Origin.
    /// Preflight OPTIONS requests are answered directly (200, no body).</summary>
    public class CorsFeature : IPlugin
    {
        public const string DefaultMethods = "GET, POST, PUT, DELETE, PATCH, OPTIONS";
        public const string DefaultHeaders = "Content-Type";

        private readonly HashSet<string> origins;

        public CorsFeature(string allowedOrigins = "*", string allowedMethods = DefaultMethods, string allowedHeaders = DefaultHeaders,
            bool allowCredentials = false, string exposeHeaders = null, int? maxAge = null)
        {
            AllowedOrigins = string.IsNullOrWhiteSpace(allowedOrigins) ? "*" : allowedOrigins.Trim();
            AllowedMethods = allowedMethods;
            AllowedHeaders = allowedHeaders;
            AllowCredentials = allowCredentials;
            ExposeHeaders = exposeHeaders;
            MaxAge = maxAge;
            origins = new HashSet<string>(
                AllowedOrigins.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(o => o.Trim().TrimEnd('/')),
                StringComparer.OrdinalIgnoreCase);
        }

        public string AllowedOrigins { get; }
        public string AllowedMethods { get; }
        public string AllowedHeaders { get; }
        public bool AllowCredentials { get; }
        public string ExposeHeaders { get; }
        public int? MaxAge { get; }
        public bool AllowsAnyOrigin => origins.Contains("*");

        public bool IsAllowed(string origin) => AllowsAnyOrigin || (origin != null && origins.Contains(origin.TrimEnd('/')));

        public void Register(IAppHost appHost)
        {
            if (AllowsAnyOrigin)
            {
                var headers = appHost.Config.GlobalResponseHeaders;
                headers[HttpHeaders.AllowOrigin] = "*";
                foreach (var h in CommonHeaders()) headers[h.Key] = h.Value;
            }

            appHost.PreRequestFilters.Add((req, res) =>
            {
                // A feature that was removed from the host's plug-ins (e.g. replaced at run time) does nothing.
                if (!appHost.Plugins.Contains(this)) return;
                var origin = req.Headers["Origin"];
                var allowed = origin != null && IsAllowed(origin);
                if (allowed && !AllowsAnyOrigin)
                {
                    res.AddHeader(HttpHeaders.AllowOrigin, origin);
                    res.AddHeader("Vary", "Origin");
                    foreach (var h in CommonHeaders()) res.AddHeader(h.Key, h.Value);
                }
                if (string.Equals(req.Verb, "OPTIONS", StringComparison.OrdinalIgnoreCase))
                {
                    if (allowed && AllowsAnyOrigin)
                        foreach (var h in CommonHeaders()) res.AddHeader(h.Key, h.Value);
                    res.StatusCode = allowed || origin == null ? 200 : 403;
                    res.Close();
                }
            });
        }

        private IEnumerable<KeyValuePair<string, string>> CommonHeaders()
        {
            if (!string.IsNullOrEmpty(AllowedMethods)) yield return new KeyValuePair<string, string>(HttpHeaders.AllowMethods, AllowedMethods);
            if (!string.IsNullOrEmpty(AllowedHeaders)) yield return new KeyValuePair<string, string>(HttpHeaders.AllowHeaders, AllowedHeaders);
            if (AllowCredentials) yield return new KeyValuePair<string, string>(HttpHeaders.AllowCredentials, "true");
            if (!string.IsNullOrEmpty(ExposeHeaders)) yield return new KeyValuePair<string, string>("Access-Control-Expose-Headers", ExposeHeaders);
            if (MaxAge.HasValue) yield return new KeyValuePair<string, string>("Access-Control-Max-Age", MaxAge.Value.ToString());
        }
    }
}
