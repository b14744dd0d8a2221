// Stand-in for ServiceStack (self-hosted HTTP app host on System.Net.HttpListener), written from this project's callers;
// not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Funq;
using ServiceStack.Host;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>
    /// Self-hosted app host. Usage: subclass, implement Configure(container) (registrations, filters, handlers, plug-ins),
    /// then <c>new MyHost().Init().Start("http://127.0.0.1:8080/")</c>.
    /// Per request: pre-request filters (CORS) → route (under /{Config.HandlerFactoryPath}) → bind DTO → request filter
    /// attributes with Priority &lt; 0 → typed request filters → global request filters → remaining request filter attributes
    /// → service method → response filter attributes &lt; 0 → global response filters → remaining response filter
    /// attributes → write. Processing stops as soon as the response is closed.
    /// </summary>
    public abstract class AppHostHttpListenerBase : IAppHost, IDisposable
    {
        private static readonly string[] ActionNames = { "GET", "POST", "PUT", "DELETE", "PATCH", "OPTIONS", "HEAD", "ANY" };

        private readonly Assembly[] serviceAssemblies;
        private readonly Dictionary<Type, Dictionary<string, ServiceAction>> actionsByDto = new Dictionary<Type, Dictionary<string, ServiceAction>>();
        private readonly List<RestRoute> routes = new List<RestRoute>();
        private readonly List<KeyValuePair<Type, Action<IRequest, IResponse, object>>> typedRequestFilters = new List<KeyValuePair<Type, Action<IRequest, IResponse, object>>>();
        private HttpListener listener;

        protected AppHostHttpListenerBase(string serviceName, params Assembly[] assembliesWithServices)
        {
            ServiceName = serviceName;
            serviceAssemblies = assembliesWithServices ?? new Assembly[0];
            Container = new Container();
        }

        public string ServiceName { get; }
        public Container Container { get; }
        public AppHostConfig Config { get; } = new AppHostConfig();
        public List<IPlugin> Plugins { get; } = new List<IPlugin>();
        public List<Action<IRequest, IResponse>> PreRequestFilters { get; } = new List<Action<IRequest, IResponse>>();
        public List<Action<IRequest, IResponse, object>> GlobalRequestFilters { get; } = new List<Action<IRequest, IResponse, object>>();
        public List<Action<IRequest, IResponse, object>> GlobalResponseFilters { get; } = new List<Action<IRequest, IResponse, object>>();
        public List<HandleServiceExceptionDelegate> ServiceExceptionHandlers { get; } = new List<HandleServiceExceptionDelegate>();
        public List<HandleUncaughtExceptionDelegate> UncaughtExceptionHandlers { get; } = new List<HandleUncaughtExceptionDelegate>();

        public abstract void Configure(Container container);

        public void RegisterTypedRequestFilter<T>(Action<IRequest, IResponse, T> filterFn)
            => typedRequestFilters.Add(new KeyValuePair<Type, Action<IRequest, IResponse, object>>(typeof(T), (q, s, dto) => filterFn(q, s, (T)dto)));

        /// <summary>Discovers services and routes, runs Configure, then registers the plug-ins.</summary>
        public virtual AppHostHttpListenerBase Init()
        {
            HostContext.AppHost = this;
            Container.Register<IAppHost>(this);
            foreach (var type in serviceAssemblies.SelectMany(LoadableTypes).Distinct())
            {
                if (!typeof(Service).IsAssignableFrom(type) || type.IsAbstract || type.IsGenericTypeDefinition) continue;
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    var verb = method.Name.ToUpperInvariant();
                    var ps = method.GetParameters();
                    if (!ActionNames.Contains(verb) || ps.Length != 1 || ps[0].ParameterType == typeof(object)) continue;
                    var dtoType = ps[0].ParameterType;
                    if (!actionsByDto.TryGetValue(dtoType, out var actions)) actionsByDto[dtoType] = actions = new Dictionary<string, ServiceAction>();
                    // A method declared by the service itself wins over one it inherits from another service class.
                    var declared = method.DeclaringType == type;
                    if (!actions.TryGetValue(verb, out var existing) || (declared && !existing.Declared))
                        actions[verb] = new ServiceAction { ServiceType = type, Method = method, Declared = declared };
                }
            }
            foreach (var dtoType in actionsByDto.Keys)
                foreach (var attr in dtoType.GetCustomAttributes<RouteAttribute>(inherit: false))
                    routes.Add(new RestRoute(dtoType, attr.Path, attr.Verbs));

            Configure(Container);
            foreach (var plugin in Plugins.ToList()) plugin.Register(this);
            return this;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
        }

        /// <summary>Starts listening, e.g. on "http://127.0.0.1:8080/" or "http://*:8080/".</summary>
        public virtual AppHostHttpListenerBase Start(string urlBase)
        {
            if (!urlBase.EndsWith("/")) urlBase += "/";
            listener = new HttpListener();
            listener.Prefixes.Add(urlBase);
            listener.Start();
            Task.Run(ListenLoop);
            return this;
        }

        public virtual void Stop()
        {
            var l = listener;
            listener = null;
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch (Exception) { /* already stopped */ }
        }

        public virtual void Dispose()
        {
            Stop();
            if (ReferenceEquals(HostContext.AppHost, this)) HostContext.AppHost = null;
        }

        private async Task ListenLoop()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext context;
                try { context = await l.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { if (!l.IsListening) return; continue; }
                var _ = Task.Run(() => ProcessRequestAsync(context));
            }
        }

        // ---------------- request pipeline ----------------

        public async Task ProcessRequestAsync(HttpListenerContext context)
        {
            var res = new ListenerResponse(context);
            var req = new ListenerRequest(context, res);
            req.ResponseContentType = DefaultResponseContentType(req);
            foreach (var header in Config.GlobalResponseHeaders.ToList()) res.AddHeader(header.Key, header.Value);

            object requestDto = null;
            try
            {
                foreach (var filter in PreRequestFilters.ToList())
                {
                    filter(req, res);
                    if (res.IsClosed) return;
                }

                var match = MatchRoute(req.Verb, req.PathInfo, out var methodAllowed);
                if (match == null)
                {
                    WriteStatus(res, methodAllowed ? 405 : 404, (methodAllowed ? "Method not allowed: " : "No route for: ") + req.Verb + " " + req.PathInfo);
                    return;
                }

                req.OperationName = match.Route.RequestType.Name;
                var action = FindAction(match.Route.RequestType, req.Verb)
                    ?? throw new NotImplementedException("Could not find method named " + Titled(req.Verb) + "(" + req.OperationName + ") or Any("
                                                         + req.OperationName + ") on a service.");

                requestDto = RequestBinder.Bind(match.Route.RequestType, req.ContentType, req.GetRawBody(), req.QueryString, match.Variables);
                req.Dto = requestDto;

                var requestFilters = FilterAttributes<IHasRequestFilter>(action, match.Route.RequestType, f => f.Priority);
                if (RunRequestFilters(req, res, requestDto, requestFilters)) return;

                var response = await ExecuteServiceAsync(action, req, res, requestDto).ConfigureAwait(false);
                if (res.IsClosed) return;

                res.Dto = response;

                var responseFilters = FilterAttributes<IHasResponseFilter>(action, match.Route.RequestType, f => f.Priority);
                if (RunResponseFilters(req, res, response, responseFilters)) return;

                WriteDto(req, res, response);
            }
            catch (Exception ex)
            {
                HandleUncaughtException(req, res, Unwrap(ex));
            }
            finally
            {
                if (!res.IsClosed) res.Close();
            }
        }

        /// <summary>Runs the service method; a service exception becomes the response chosen by ServiceExceptionHandlers.</summary>
        private async Task<object> ExecuteServiceAsync(ServiceAction action, IRequest req, IResponse res, object requestDto)
        {
            var service = Container.CreateInstance(action.ServiceType);
            try
            {
                if (service is IRequiresRequest requiresRequest) requiresRequest.Request = req;
                var result = action.Method.Invoke(service, new[] { requestDto });
                if (result is Task task)
                {
                    await task.ConfigureAwait(false);
                    var resultProperty = task.GetType().GetProperty("Result");
                    result = resultProperty != null && resultProperty.PropertyType.Name != "VoidTaskResult" ? resultProperty.GetValue(task) : null;
                }
                return result;
            }
            catch (Exception thrown)
            {
                var ex = Unwrap(thrown);
                res.StatusCode = ex is IHasStatusCode withStatus ? withStatus.StatusCode : 500;
                foreach (var handler in ServiceExceptionHandlers.ToList())
                {
                    var handled = handler(req, requestDto, ex);
                    if (handled != null || res.IsClosed) return handled;
                }
                return DefaultErrorResponse(ex);
            }
            finally
            {
                (service as IDisposable)?.Dispose();
            }
        }

        private bool RunRequestFilters(IRequest req, IResponse res, object dto, List<IHasRequestFilter> attributes)
        {
            foreach (var f in attributes.Where(a => a.Priority < 0))
                if (Closed(res, () => f.RequestFilter(req, res, dto))) return true;
            foreach (var typed in typedRequestFilters.ToList())
                if (typed.Key.IsInstanceOfType(dto) && Closed(res, () => typed.Value(req, res, dto))) return true;
            foreach (var f in GlobalRequestFilters.ToList())
                if (Closed(res, () => f(req, res, dto))) return true;
            foreach (var f in attributes.Where(a => a.Priority >= 0))
                if (Closed(res, () => f.RequestFilter(req, res, dto))) return true;
            return false;
        }

        private bool RunResponseFilters(IRequest req, IResponse res, object response, List<IHasResponseFilter> attributes)
        {
            foreach (var f in attributes.Where(a => a.Priority < 0))
                if (Closed(res, () => f.ResponseFilter(req, res, response))) return true;
            foreach (var f in GlobalResponseFilters.ToList())
                if (Closed(res, () => f(req, res, response))) return true;
            foreach (var f in attributes.Where(a => a.Priority >= 0))
                if (Closed(res, () => f.ResponseFilter(req, res, response))) return true;
            return false;
        }

        private static bool Closed(IResponse res, Action run)
        {
            run();
            return res.IsClosed;
        }

        /// <summary>Filter attributes of the service class (inherited), the action method and the request DTO,
        /// new instances per request with registered properties injected, ordered by Priority.</summary>
        private List<T> FilterAttributes<T>(ServiceAction action, Type requestType, Func<T, int> priority) where T : class
        {
            var found = action.ServiceType.GetCustomAttributes(true)
                .Concat(action.Method.GetCustomAttributes(true))
                .Concat(requestType.GetCustomAttributes(true))
                .OfType<T>()
                .ToList();
            foreach (var attribute in found) Container.AutoWire(attribute);
            return found.Select((f, i) => new { f, i })
                .OrderBy(x => priority(x.f)).ThenBy(x => x.i)
                .Select(x => x.f).ToList();
        }

        private void HandleUncaughtException(ListenerRequest req, ListenerResponse res, Exception ex)
        {
            if (res.IsClosed) return;
            try
            {
                foreach (var handler in UncaughtExceptionHandlers.ToList())
                {
                    handler(req, res, req.OperationName ?? req.PathInfo, ex);
                    if (res.IsClosed) return;
                }
                if (res.HasBody) return;
                if (res.StatusCode < 400) res.StatusCode = ex is IHasStatusCode withStatus ? withStatus.StatusCode : ex is SerializationException ? 400 : 500;
                WriteDto(req, res, DefaultErrorResponse(ex));
            }
            catch (Exception handlerFailure)
            {
                if (!res.IsClosed && !res.HasBody)
                    WriteStatus(res, 500, "Error while handling " + ex.GetType().Name + ": " + handlerFailure.Message);
            }
        }

        private ErrorResponse DefaultErrorResponse(Exception ex) => new ErrorResponse
        {
            ResponseStatus = new ResponseStatus(ex.GetType().Name, ex.Message) { StackTrace = Config.DebugMode ? ex.ToString() : null },
        };

        private static void WriteDto(IRequest req, IResponse res, object dto)
        {
            if (res.IsClosed) return;
            if (dto is string text)
            {
                res.ContentType = res.ContentType ?? "text/plain; charset=utf-8";
                res.Write(text);
            }
            else if (dto != null)
            {
                res.ContentType = req.ResponseContentType;
                res.Write(ContentTypes.Serialize(dto, req.ResponseContentType));
            }
            res.Close();
        }

        private static void WriteStatus(IResponse res, int status, string message)
        {
            res.StatusCode = status;
            res.ContentType = "text/plain; charset=utf-8";
            res.Write(message);
            res.Close();
        }

        private string DefaultResponseContentType(IRequest req)
        {
            var format = req.QueryString["format"];
            if (ContentTypes.IsXml(format)) return MimeTypes.Xml;
            if (ContentTypes.IsJson(format)) return MimeTypes.Json;
            foreach (var accept in req.AcceptTypes ?? new string[0])
            {
                if (ContentTypes.IsXml(accept)) return MimeTypes.Xml;
                if (ContentTypes.IsJson(accept)) return MimeTypes.Json;
            }
            if (ContentTypes.IsXml(req.ContentType)) return MimeTypes.Xml;
            if (ContentTypes.IsJson(req.ContentType)) return MimeTypes.Json;
            return Config.DefaultContentType;
        }

        private static Exception Unwrap(Exception ex)
        {
            while (true)
            {
                if (ex is TargetInvocationException tie && tie.InnerException != null) ex = tie.InnerException;
                else if (ex is AggregateException ae && ae.InnerExceptions.Count == 1) ex = ae.InnerException;
                else return ex;
            }
        }

        private static string Titled(string verb) => verb.Substring(0, 1) + verb.Substring(1).ToLowerInvariant();

        private sealed class ServiceAction
        {
            public Type ServiceType;
            public MethodInfo Method;
            public bool Declared;
        }

        private ServiceAction FindAction(Type requestType, string verb)
        {
            if (!actionsByDto.TryGetValue(requestType, out var actions)) return null;
            return actions.TryGetValue(verb, out var m) ? m : actions.TryGetValue("ANY", out m) ? m : null;
        }

        // ---------------- routing ----------------

        private sealed class RouteMatch
        {
            public RestRoute Route;
            public Dictionary<string, string> Variables;
        }

        /// <summary>
        /// Among the routes whose segments match, the one with the most literal segments wins, and
        /// a tie keeps the route found first. ServiceStack instead ranks candidates by a fuller
        /// match score, so with several matching routes the two can choose differently.
        /// </summary>
        private RouteMatch MatchRoute(string verb, string absolutePath, out bool pathMatchedOtherVerb)
        {
            pathMatchedOtherVerb = false;
            var segments = SplitPath(absolutePath);
            var prefix = SplitPath(Config.HandlerFactoryPath ?? string.Empty);
            if (segments.Length < prefix.Length || !prefix.SequenceEqual(segments.Take(prefix.Length), StringComparer.OrdinalIgnoreCase)) return null;
            segments = segments.Skip(prefix.Length).Select(Uri.UnescapeDataString).ToArray();

            RouteMatch best = null;
            var bestLiterals = -1;
            foreach (var route in routes)
            {
                var variables = route.Match(segments);
                if (variables == null) continue;
                if (!route.AllowsVerb(verb)) { pathMatchedOtherVerb = true; continue; }
                // Literal segments win over {variables}: "/v1/sale/token" beats "/v1/sale/{paymentAccountId}".
                if (route.LiteralCount > bestLiterals)
                {
                    best = new RouteMatch { Route = route, Variables = variables };
                    bestLiterals = route.LiteralCount;
                }
            }
            return best;
        }

        internal static string[] SplitPath(string path) => (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        private sealed class RestRoute
        {
            private readonly string[] segments;
            private readonly HashSet<string> verbs;

            public RestRoute(Type requestType, string path, string verbs)
            {
                RequestType = requestType;
                Verbs = string.IsNullOrWhiteSpace(verbs) ? null : verbs;
                segments = SplitPath(path);
                LiteralCount = segments.Count(s => !IsVariable(s));
                this.verbs = Verbs == null ? null
                    : new HashSet<string>(Verbs.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase);
            }

            public Type RequestType { get; }
            public string Verbs { get; }
            public int LiteralCount { get; }

            /// <summary>
            /// Any segment wrapped in braces counts as a variable that matches exactly one segment,
            /// so a ServiceStack wildcard such as "{Path*}" is stored under the name "Path*" and
            /// never takes the rest of the path, unlike ServiceStack, where a trailing wildcard
            /// variable can span several segments.
            /// </summary>
            private static bool IsVariable(string segment) => segment.StartsWith("{") && segment.EndsWith("}");

            public bool AllowsVerb(string verb) => verbs == null || verbs.Contains(verb) || verbs.Contains("ANY");

            public Dictionary<string, string> Match(string[] requestSegments)
            {
                if (requestSegments.Length != segments.Length) return null;
                var variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var i = 0; i < segments.Length; i++)
                {
                    if (IsVariable(segments[i])) variables[segments[i].Substring(1, segments[i].Length - 2)] = requestSegments[i];
                    else if (!segments[i].Equals(requestSegments[i], StringComparison.OrdinalIgnoreCase)) return null;
                }
                return variables;
            }
        }
    }
}
