/*
 * Copies log events raised during one request onto that request's response while the context
 * lives. The constructor tags the logical call context with a request id, either the DTO's own or
 * a new Guid, and subscribes to the shared Log.OnLog event. The handler ignores events from
 * contexts carrying another id. Only Dispose(true) unsubscribes, so the context must be disposed
 * explicitly.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Text;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.Api.Common
{
    public class LoggingContext : IDisposable
    {
        private readonly EventHandler<LogMessageEventArgs> handler;
        private readonly ILoggingResponse response;
        private readonly bool returnLogs;
        private readonly string requestId;
        private const string RequestIdName = "RequestId";
        private bool disposed;

        public LoggingContext(ILoggingRequest request, ILoggingResponse response)
        {
            response.ThrowIfArgIsNull("response");
            this.response = response;
            // Full log lines go to the response only when the request asks and the service is not
            // in the cloud. Warnings and errors are added regardless.
            returnLogs = (request != null) && request.ReturnLogs && !EnvironmentUtility.IsCloud();
            // The delegate is stored once so that Dispose removes exactly the instance added to
            // Log.OnLog.
            handler = HandleLogEvent;

            if (request is IRequestId)
            {
                var iReq = (IRequestId)request;
                requestId = iReq.RequestId;
            }
            if (string.IsNullOrEmpty(requestId))
            {
                requestId = Guid.NewGuid().ToString();
            }
            // Logical call-context data flows into async continuations started from here, which is
            // how HandleLogEvent recognises events belonging to this request.
            CallContext.LogicalSetData(RequestIdName, requestId);
            Log.OnLog += handler;
        }

        ~LoggingContext()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void HandleLogEvent(object sender, LogMessageEventArgs args)
        {
            // Every live context receives every event, so each one drops events raised under
            // another request's id as well as events at level Off.
            if (requestId != (string)CallContext.LogicalGetData(RequestIdName) || args.LogLevel == LogLevel.Off)
            {
                return;
            }
            var sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(args.Message))
            {
                sb.AppendLine($"{args.LogLevel.ToString().ToUpper()}:{args.Message}");
            }
            if (args.Exception != null)
            {
                sb.AppendLine($"EXCEPTION: {args.Exception.Message}");
            }
            // One event can reach several lists. For example, a Warn event goes to the logs when
            // requested and always to the warnings.
            if (returnLogs)
            {
                response.AddLog(sb.ToString());
            }
            if (args.LogLevel == LogLevel.Warn)
            {
                response.AddWarning(sb.ToString());
            }
            if (args.LogLevel == LogLevel.Error || args.LogLevel == LogLevel.Fatal)
            {
                response.AddError(args.Exception, sb.ToString());
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The finalizer path skips this step, so only an explicit Dispose detaches the
                    // handler.
                    Log.OnLog -= handler;
                }
                // Indicate that the instance has been disposed.
                disposed = true;
            }
        }
    }
}
