using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using Newtonsoft.Json;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;
using System;
using System.Runtime.CompilerServices;

namespace TriPos.Shared.Logging
{
    /// <summary>
    /// A class to handle all 'Log' calls.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Logger passed to log4net.
        /// </summary>
        public static readonly log4net.ILog Logger = log4net.LogManager.GetLogger("triPOS");
        /// <summary>
        /// The value 100 sits below log4net's Verbose, Trace and Debug levels, so CERT entries are
        /// written only where the logger threshold is set at or below 100.
        /// </summary>
        static readonly Level CertificationLevel = new Level(100, "CERT");

        /// <summary>
        /// Is this being run from a Unit Test?
        /// </summary>
        public static bool IsRunningUnitTests { get; set; }

        /// <summary>
        /// Event fired when logging occurs.
        /// </summary>
        public static event EventHandler<LogMessageEventArgs> OnLog;

        /// <summary>
        /// Log Init, This is so the certification entry appears first in the log for certification purposes.
        /// </summary>
        public static void Init()
        {
            //-- Set certification log level.
            log4net.LogManager.GetRepository().LevelMap.Add(CertificationLevel);
            // This must follow the LevelMap.Add so the repository knows the CERT level. Call Init
            // before any other logging so this entry is the first line in the log.
            Certification("[Application Initialization(Log.Init())]");
        }

        #region Log Functions.

        /// <summary>
        /// Debug Message However, if tryCatch block will handle each exception then ex object is required.
        /// </summary>
        /// <param name="message">The Debug message.</param>
        /// <param name="request">An optional called request.</param>
        /// <param name="ex">optional Exception.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Debug(string message, IRequestId request = null, Exception ex = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // A null request, a null id or an id that is not a Guid all give a null request id.
            // The entry is still written, only untagged.
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(message, Level.Debug, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Debug Message.
        /// </summary>
        /// <param name="message">The Debug message.</param>
        /// <param name="requestId">The request id of the request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Debug(string message, Guid requestId,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            HandleLog(message, Level.Debug, sourceFilePath, methodName, requestId);
        }

        /// <summary>
        /// Error Message However, if tryCatch block will handle each exception then ex object is required.
        /// </summary>
        /// <param name="message">The Error message.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="requestId">Optional request id.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(string message, Exception ex, Guid? requestId = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            HandleLog(message, Level.Error, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Error Message.
        /// </summary>
        /// <param name="message">The Error message.</param>
        /// <param name="requestId">Optional request id.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(string message, Guid? requestId = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            HandleLog(message, Level.Error, sourceFilePath, methodName, requestId);
        }

        /// <summary>
        /// Error Message.
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <param name="requestId">Optional request id.</param>
        /// <param name="commandId">Optional command id.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(Exception ex, Guid? requestId = null, Guid? commandId = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // If ex is null, the message is null too, so AnyArgumentsAreInvalid returns true and
            // nothing is logged or bubbled.
            HandleLog(ex?.Message, Level.Error, sourceFilePath, methodName, requestId, commandId, ex);
        }

        /// <summary>
        /// Error Message.
        /// </summary>
        /// <param name="message">The Error message.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(string message, Exception ex, IRequestId request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // The same parsing rule applies: an unparsable RequestId gives a null id rather than
            // an exception.
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(message, Level.Error, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Error Message.
        /// </summary>
        /// <param name="message">The Error message.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(string message, IRequestId request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(message, Level.Error, sourceFilePath, methodName, requestId);
        }

        /// <summary>
        /// Error Message.
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(Exception ex, IRequestId request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(ex?.Message, Level.Error, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Error Message.
        /// </summary>
        /// <param name="message">The Error message.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(string message, IServiceRequest request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {

            // Both ids come from the request; a null request logs with no ids rather than dropping
            // the entry.
            HandleLog(message, Level.Error, sourceFilePath, methodName, request?.RequestId, request?.CommandId);
        }

        /// <summary>
        /// Error Message.
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(Exception ex, IApiServiceRequest request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // This goes to the IApiServiceRequest overload of HandleLog, which drops the entry
            // when request is null. The Guid-based overloads still log without ids.
            HandleLog(ex?.Message, Level.Error, sourceFilePath, methodName, request, ex);
        }

        /// <summary>
        /// Error Message.
        /// </summary>
        /// <param name="message">The Error message.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Error(string message, Exception ex, IApiServiceRequest request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // A null request drops the entry, even when ex is set.
            HandleLog(message, Level.Error, sourceFilePath, methodName, request, ex);
        }

        /// <summary>
        /// Fatal Message However, if tryCatch block will handle each exception then ex object is required.
        /// </summary>
        /// <param name="message">The Fatal message.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Fatal(string message, Exception ex,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // No request context is available here, so the entry is always untagged.
            HandleLog(message, Level.Fatal, sourceFilePath, methodName, null, null, ex);
        }

        /// <summary>
        /// Fatal Message.
        /// </summary>
        /// <param name="message">The Fatal message.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Fatal(string message, Exception ex, IRequestId request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(message, Level.Fatal, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Fatal Message.
        /// </summary>
        /// <param name="message">The Fatal message.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Fatal(string message, IServiceRequest request = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {

            // request defaults to null, giving a Fatal entry with no request or command id.
            HandleLog(message, Level.Fatal, sourceFilePath, methodName, request?.RequestId, request?.CommandId);
        }

        /// <summary>
        /// Info Message However, optional argument ex is available.
        /// </summary>
        /// <param name="message">The Info message.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Info(string message, Exception ex, IRequestId request = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(message, Level.Info, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Info Message.
        /// </summary>
        /// <param name="message">The Info message.</param>
        /// <param name="requestId">Optional request id.</param>
        /// <param name="commandId">Optional command id.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Info(string message, Guid? requestId = null, Guid? commandId = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            HandleLog(message, Level.Info, sourceFilePath, methodName, requestId, commandId);
        }

        /// <summary>
        /// Info Message.
        /// </summary>
        /// <param name="message">The Info message.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Info(string message, IRequestId request, Exception ex = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(message, Level.Info, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Info Message.
        /// </summary>
        /// <param name="message">The Info message.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Info(string message, IApiServiceRequest request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // A null request drops the entry. The IApiServiceRequest overload of HandleLog logs
            // nothing without one.
            HandleLog(message, Level.Info, sourceFilePath, methodName, request);
        }

        /// <summary>
        /// Trace Message However, if tryCatch block will handle each exception then ex object is required.
        /// </summary>
        /// <param name="message">The Trace message.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Trace(string message, Exception ex = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            HandleLog(message, Level.Trace, sourceFilePath, methodName, null, null, ex);
        }

        /// <summary>
        /// Trace Message.
        /// </summary>
        /// <param name="message">The Trace message.</param>
        /// <param name="requestId">The request id of the request.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Trace(string message, Guid requestId, Exception ex = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            HandleLog(message, Level.Trace, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Trace Message.
        /// </summary>
        /// <param name="message">The Trace message.</param>
        /// <param name="request">The request.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Trace(string message, IRequestId request, Exception ex = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(message, Level.Trace, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Warn Message and optional ex exception.
        /// </summary>
        /// <param name="message">The Warning message.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="requestId">Optional request id.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Warn(string message, Exception ex, Guid? requestId = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            HandleLog(message, Level.Warn, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Warn Message and optional ex exception.
        /// </summary>
        /// <param name="message">The Warning message.</param>
        /// <param name="requestId">The request id of the request.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Warn(string message, Guid requestId, Exception ex = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            HandleLog(message, Level.Warn, sourceFilePath, methodName, requestId, null, ex);
        }

        /// <summary>
        /// Warn Message.
        /// </summary>
        /// <param name="message">The Warning message.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Warn(string message, IServiceRequest request = null,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // A null request still logs, with both ids null.
            HandleLog(message, Level.Warn, sourceFilePath, methodName, request?.RequestId, request?.CommandId);
        }

        /// <summary>
        /// Warn Message.
        /// </summary>
        /// <param name="message">The Warning message.</param>
        /// <param name="request">Optional request.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Warn(string message, IRequestId request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            var requestId = request?.RequestId != null && Guid.TryParse(request.RequestId, out var requestGuid)
                ? requestGuid
                : (Guid?)null;

            HandleLog(message, Level.Warn, sourceFilePath, methodName, requestId);
        }

        /// <summary>
        /// Certification Message.
        /// </summary>
        /// <param name="message">Optional Certification message.</param>
        /// <param name="sourceFilePath">Optional Source file path.  Default is calling code's source file path.</param>
        /// <param name="methodName">Optional Source file path.  Default is calling code's method name.</param>
        public static void Certification(string message,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // CERT entries never carry ids. They still pass the empty-message check, so an empty
            // message writes nothing.
            HandleLog(message, CertificationLevel, sourceFilePath, methodName, (Guid?)null, null);
        }

        /// <summary>
        /// Logs a raw request.
        /// </summary>
        /// <param name="request">Request string.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="methodName">MethodName.</param>
        public static void LogRawRequest(RawLoggingObject request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // Raw entries go straight to Logger.Info and skip HandleLog. There is no empty-message
            // check, no OnLog notification and no cloud/non-cloud split. A null request gives null
            // ids and AccountId 0.
            var logObject = new LoggingObject
            {
                RequestId = request?.RequestId,
                AcceptorId = request?.AcceptorId,
                AccountId = request?.AccountId ?? 0,
                MessageObject = request?.RawString,
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                Action = "Raw Request"
            };

            // Written at Info regardless of content, so raw payloads appear whenever Info is
            // enabled.
            Logger.Info(logObject);
        }

        /// <summary>
        /// Logs a raw response.
        /// </summary>
        /// <param name="request">Response string.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="methodName">MethodName.</param>
        public static void LogRawResponse(RawLoggingObject request,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // This has the same rules as LogRawRequest; only the Action text differs.
            var logObject = new LoggingObject
            {
                RequestId = request?.RequestId,
                AcceptorId = request?.AcceptorId,
                AccountId = request?.AccountId ?? 0,
                MessageObject = request?.RawString,
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                Action = "Raw Response"
            };

            Logger.Info(logObject);
        }

        /// <summary>
        /// Logs Transaction Entry.
        /// </summary>
        /// <param name="transactionSignature">TransactionSignature.</param>
        /// <param name="dto">BaseDto.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="methodName">MethodName.</param>
        public static void LogTransactionEntry(ITransactionSignature transactionSignature, object dto,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // transactionSignature must not be null; it is dereferenced directly. The entry record
            // carries no status, amount or transaction id; those are only on exit.
            var logObject = new TransactionLoggingObject
            {
                RequestId = transactionSignature.RequestId,
                AcceptorId = transactionSignature.AcceptorId,
                AccountId = transactionSignature.AccountId,
                MessageObject = dto,
                Action = "API Entry",
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                APIEndpoint = transactionSignature.APIEndpoint
            };

            Logger.Info(logObject);
        }

        /// <summary>
        /// Logs Transaction Exit.
        /// </summary>
        /// <param name="transactionSignature">TransactionSignature.</param>
        /// <param name="dto">BaseDto.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="methodName">MethodName.</param>
        public static void LogTransactionExit(ITransactionSignature transactionSignature, object dto,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // transactionSignature must not be null. OnLog listeners are not notified for
            // transaction entries.
            var logObject = new TransactionLoggingObject
            {
                RequestId = transactionSignature.RequestId,
                AcceptorId = transactionSignature.AcceptorId,
                AccountId = transactionSignature.AccountId,
                MessageObject = dto,
                Action = "API Exit",
                LaneId = transactionSignature.LaneId,
                Amount = transactionSignature.Amount,
                ApplicationId = transactionSignature.ApplicationId,
                StatusCode = transactionSignature.StatusCode,
                ExpressResponseCode = transactionSignature.ExpressResponseCode,
                APIEndpoint = transactionSignature.APIEndpoint,
                TransactionId = transactionSignature.TransactionId,
                MethodName = methodName,
                SourceFilePath = sourceFilePath
            };

            Logger.Info(logObject);
        }

        /// <summary>
        /// Logs Transaction Exit.
        /// </summary>
        /// <param name="transactionSignature">TransactionSignature.</param>
        /// <param name="dto">BaseDto.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="methodName">MethodName.</param>
        public static void LogTransactionExitError(ITransactionSignature transactionSignature, object dto,
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // The fields match LogTransactionExit, including Action "API Exit". Only the level
            // differs: this is logged at Error, so the two are told apart by level, not by Action.
            var logObject = new TransactionLoggingObject
            {
                RequestId = transactionSignature.RequestId,
                AcceptorId = transactionSignature.AcceptorId,
                AccountId = transactionSignature.AccountId,
                MessageObject = dto,
                Action = "API Exit",
                LaneId = transactionSignature.LaneId,
                Amount = transactionSignature.Amount,
                ApplicationId = transactionSignature.ApplicationId,
                StatusCode = transactionSignature.StatusCode,
                ExpressResponseCode = transactionSignature.ExpressResponseCode,
                APIEndpoint = transactionSignature.APIEndpoint,
                TransactionId = transactionSignature.TransactionId,
                MethodName = methodName,
                SourceFilePath = sourceFilePath
            };

            // Error level means this entry survives thresholds that would filter out the Info exit
            // entry.
            Logger.Error(logObject);
        }

        #endregion

        #region Logging Actions

        /// <summary>
        /// Log a Request.
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="accountId">Account Id</param>
        /// <param name="acceptorId">Acceptor Id</param>
        /// <param name="commandId">Command Id</param>
        /// <param name="laneId">Lane Id</param>
        /// <param name="action">Action</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="lineNumber">Line number.</param>
        /// <param name="memberName">Member name.</param>
        /// <param name="arguments">Arguments</param>
        [Obsolete("Use TriPos.Cloud.Shared.Logging.Log instead.", true)]
        public static void Request(Guid? requestId, int? accountId, string acceptorId,
            Guid? commandId = null, int? laneId = null, string action = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int lineNumber = -1,
            [CallerMemberName] string memberName = "",
            params object[] arguments)
        {
            // Marked obsolete with error set to true, so any call fails to compile. A null
            // accountId or laneId is stored as 0, not null.
            var loggingObject = new LoggingObject
            {
                RequestId = requestId,
                CommandId = commandId,
                AcceptorId = acceptorId,
                AccountId = accountId ?? 0,
                LaneId = laneId ?? 0,
                MessageObject = new LogMessageObject
                {
                    LineNumber = lineNumber,
                    Arguments = arguments
                },
                MethodName = memberName,
                SourceFilePath = sourceFilePath,
                Action = action
            };

            // Written at Debug through LogAction, so it is not emitted when the threshold is above
            // Debug.
            LogAction(loggingObject);
        }

        /// <summary>
        /// Log a Response.
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="accountId">Account Id</param>
        /// <param name="acceptorId">Acceptor Id</param>
        /// <param name="commandId">Command Id</param>
        /// <param name="response">Response</param>
        /// <param name="laneId">Lane Id</param>
        /// <param name="action">Action</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="lineNumber">Line number.</param>
        /// <param name="memberName">Member name.</param>
        /// <param name="arguments">Arguments</param>
        [Obsolete("Use TriPos.Cloud.Shared.Logging.Log instead.", true)]
        public static void Response(Guid? requestId, int? accountId, string acceptorId,
            Guid? commandId = null, object response = null, int? laneId = null, string action = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int lineNumber = -1,
            [CallerMemberName] string memberName = "",
            params object[] arguments)
        {
            // A null accountId or laneId is stored as 0. The response is nested inside the message
            // object, not a top-level field.
            var loggingObject = new LoggingObject
            {
                RequestId = requestId,
                CommandId = commandId,
                AcceptorId = acceptorId,
                AccountId = accountId ?? 0,
                LaneId = laneId ?? 0,
                MessageObject = new LogMessageWithResponseObject
                {
                    LineNumber = lineNumber,
                    Arguments = arguments,
                    Response = response
                },
                MethodName = memberName,
                SourceFilePath = sourceFilePath,
                Action = action
            };

            LogAction(loggingObject);
        }

        /// <summary>
        /// Log a PinPad Event.
        /// </summary>
        /// <param name="request">Request</param>
        /// <param name="laneId">Lane Id</param>
        /// <param name="pinPadId">pinPad Id</param>
        /// <param name="serialNumber">The serial number of the pinPad.</param>
        /// <param name="modelNumber">The model number of the pinPad.</param>
        /// <param name="eventType">The PinPad Event. (Connected, Disconnected, Failed).</param>
        /// <param name="action">Action</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="memberName">Member name.</param>
        public static void PinPadEvent(IApiServiceRequest request, int laneId, int pinPadId, string serialNumber,
            string modelNumber, PinPadEventType eventType, string action = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            // request must not be null; its ids are read without a null check.
            var loggingObject = new PinPadEventLoggingObject
            {
                RequestId = request.RequestId,
                AcceptorId = request.AcceptorId,
                AccountId = request.AccountId,
                LaneId = laneId,
                PinPadId = pinPadId,
                SerialNumber = serialNumber,
                ModelNumber = modelNumber,
                PinPadEvent = eventType,
                MethodName = memberName,
                SourceFilePath = sourceFilePath,
                Action = action
            };

            Logger.Info(loggingObject);
        }

        /// <summary>
        /// Log a PinPad Event
        /// </summary>
        /// <param name="accountId">The Account Id.</param>
        /// <param name="acceptorId">The Acceptor Id.</param>
        /// <param name="laneId">The Lane Id.</param>
        /// <param name="pinPadId">The PinPad Id.</param>
        /// <param name="serialNumber">The serial number of the pinPad.</param>
        /// <param name="modelNumber">The model number of the pinPad.</param>
        /// <param name="eventType">The PinPad Event. (Connected, Disconnected, Failed).</param>
        /// <param name="socketKey">Socket Key.</param>
        /// <param name="action">Optional action.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="memberName">Member name.</param>
        public static void PinPadEvent(int accountId, string acceptorId, int laneId, int pinPadId,
            string serialNumber, string modelNumber, PinPadEventType eventType, string socketKey,
            string action = "",
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            // This overload has no request, so the entry has no RequestId, only a socket key for
            // correlation.
            var loggingObject = new PinPadEventLoggingObject
            {
                AcceptorId = acceptorId,
                AccountId = accountId,
                LaneId = laneId,
                PinPadId = pinPadId,
                ModelNumber = modelNumber,
                SerialNumber = serialNumber,
                PinPadEvent = eventType,
                SocketKey = socketKey,
                Action = action,
                MethodName = memberName,
                SourceFilePath = sourceFilePath
            };

            Logger.Info(loggingObject);
        }

        /// <summary>
        /// Log a PinPad to Server Communication.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        /// <param name="message">The message object.</param>
        /// <param name="accountId">The Account Id.</param>
        /// <param name="acceptorId">The Acceptor Id.</param>
        /// <param name="socketKey">Socket Key.</param>
        /// <param name="pinPadIp">The PinPad ip address.</param>
        /// <param name="pinPadHostPort">The PinPad host port number.</param>
        /// <param name="action">Optional action.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="methodName">Member name.</param>
        public static void PinPadCommunication(Guid? requestId, string message, int accountId, string acceptorId,
            string socketKey, string pinPadIp, string pinPadHostPort, string action = "",
            [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // The message string is stored as the entry's message object, so appenders print it
            // unserialized.
            var loggingObject = new PinPadIdLoggingObject
            {
                RequestId = requestId,
                MessageObject = message,
                AcceptorId = acceptorId,
                AccountId = accountId,
                SocketKey = socketKey,
                PinPadIp = pinPadIp,
                PinPadHostPort = pinPadHostPort,
                SourceFilePath = sourceFilePath,
                MethodName = methodName,
                Action = action
            };

            Logger.Info(loggingObject);
        }

        #endregion

        #region Logging Utilities

        /// <summary>
        /// Handle logging.
        /// </summary>
        /// <param name="message">Log message.</param>
        /// <param name="level">Log level.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="methodName">Method name.</param>
        /// <param name="request">The called request.</param>
        /// <param name="ex">Optional exception.</param>
        static void HandleLog(string message, Level level, string sourceFilePath, string methodName,
            IApiServiceRequest request, Exception ex = null)
        {
            // A null request silently drops the entry. The ids and the account come only from the
            // request, so there is nothing to tag the entry with.
            if (AnyArgumentsAreInvalid(message, ex) || request == null)
                return;

            var logObject = new LoggingObject
            {
                RequestId = request.RequestId,
                CommandId = request.CommandId,
                AcceptorId = request.AcceptorId,
                AccountId = request.AccountId,
                MessageObject = message,
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                Action = string.Empty,
            };

            LogHandleLog(message, level, logObject, ex);
        }

        /// <summary>
        /// Handle logging.
        /// </summary>
        /// <param name="message">Log message.</param>
        /// <param name="level">Log level.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="methodName">Method name.</param>
        /// <param name="requestId">The request id.</param>
        /// <param name="commandId">The command id.</param>
        /// <param name="ex">Optional exception.</param>
        static void HandleLog(string message, Level level, string sourceFilePath, string methodName,
            Guid? requestId = null, Guid? commandId = null, Exception ex = null)
        {
            if (AnyArgumentsAreInvalid(message, ex))
                return;

            var logObject = new LoggingObject
            {
                RequestId = requestId,
                CommandId = commandId,
                MessageObject = message,
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                Action = string.Empty,
            };

            LogHandleLog(message, level, logObject, ex);
        }

        /// <summary>
        /// Handle logging.
        /// </summary>
        /// <param name="message">Log message</param>
        /// <param name="level">Log level type</param>
        /// <param name="lo">Logging Object.</param>
        /// <param name="ex">Optional exception.</param>
        internal static void LogHandleLog(string message, Level level, LoggingObject lo, Exception ex = null)
        {
            LogHandleLog(typeof(Log), message, level, lo, ex);
        }

        internal static void LogHandleLog(Type callerStackBoundaryDeclaringType, string message, Level level, LoggingObject lo,
            Exception ex = null)
        {
            // In cloud mode the structured LoggingObject goes to the appenders. Elsewhere it is
            // flattened to one string first.
            if (EnvironmentUtility.IsCloud())
            {
                Logger.Logger.Log(callerStackBoundaryDeclaringType, level, lo, ex);
            }
            else
            {
                // Fallback order is the detail format of the object, then its ToString, then the
                // bare message. The message is used only when lo is null.
                Logger.Logger.Log(callerStackBoundaryDeclaringType, level, lo?.FormatDetailMessage(message) ?? lo?.ToString() ?? message, ex);
            }
            // Listeners get the raw message, not the formatted detail line. They are notified only
            // after log4net returns, so an exception thrown while writing means they are not told.
            BubbleLogMessageIfAppropriate(message, level, ex);
        }

        /// <summary>
        /// Handle logging of an action.
        /// </summary>
        /// <param name="lo">Logging object.</param>
        internal static void LogAction(LoggingObject lo)
        {
            LogAction(typeof(Log), lo);
        }

        internal static void LogAction(Type callerStackBoundaryDeclaringType, LoggingObject lo)
        {
            if (EnvironmentUtility.IsCloud())
            {
                // The message is null here, so in cloud mode OnLog listeners receive a null
                // Message for action entries.
                LogHandleLog(callerStackBoundaryDeclaringType, null, Level.Debug, lo);
            }
            else
            {
                // lo must not be null; ToString is called on it directly. Passing null as the
                // object makes the non-cloud branch fall back to this string.
                LogHandleLog(callerStackBoundaryDeclaringType, lo.ToString(), Level.Debug, null);
            }
        }

        /// <summary>
        /// Handle logging of an action.
        /// </summary>
        /// <param name="lo">Logging object.</param>
        /// <param name="callerStackBoundaryDeclaringType">By default, the program searches for the boundary of the stack trace to determine the actual calling logic.  This method can be put inside a boundary testing exit method, so that the boundary type points to the mistaken calling method, so that the reported calling method reflects the exiting flow of code.</param>
        internal static void LogActionVerbose(LoggingObject lo, Type callerStackBoundaryDeclaringType = null)
        {
            // Unlike LogAction, the object is always passed, so outside cloud the text comes from
            // FormatDetailMessage(null). The listener message is null.
            LogHandleLog(callerStackBoundaryDeclaringType ?? typeof(Log), null, Level.Verbose, lo);
        }

        /// <summary>
        /// Test if method arguments are invalid.
        /// </summary>
        /// <param name="message">Log message.</param>
        /// <param name="ex">Optional exception.</param>
        /// <returns>True if any of the arguments are invalid.</returns>
        internal static bool AnyArgumentsAreInvalid(string message, Exception ex = null)
        {
            // An entry is dropped only when the message is empty and there is no exception. An
            // exception with a null or empty message is still logged.
            return string.IsNullOrEmpty(message) && ex == null;
        }

        /// <summary>
        /// Bubble a log message.
        /// </summary>
        /// <param name="message">The Log message.</param>
        /// <param name="level">The log Level.</param>
        /// <param name="ex">The exception.</param>
        internal static void BubbleLogMessageIfAppropriate(string message, Level level, Exception ex = null)
        {
            // Make sure we have a listener, and that the level is enabled.
            if (!Logger.Logger.IsEnabledFor(level) || OnLog == null)
                return;

            // Matching is by level name and ignores case. A name with no matching LogLevel member
            // falls back to Trace.
            var appropriateLogLevel = level.ConvertToLogLevel();
            var logMessageEventArgs = new LogMessageEventArgs(message, ex, appropriateLogLevel);
            // The sender is null because the source is a static class.
            OnLog.Invoke(null, logMessageEventArgs);
        }

        #endregion
    }

    /// <summary>
    /// A class to provide extension methods.
    /// </summary>
    public static class LogLevelExtensions
    {
        /// <summary>
        /// Convert the log4net log levels to the TriPos Cloud log levels.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="defaultLogLevel">Optional log level, default is Trace.</param>
        /// <returns>The resulting log level.</returns>
        public static LogLevel ConvertToLogLevel(this Level level, LogLevel defaultLogLevel = LogLevel.Trace)
        {
            // Map the log4net to our log levels.
            if (!Enum.TryParse(level.Name, true, out LogLevel appropriateLogLevel))
                return defaultLogLevel;
            // Reached only when the level name parsed to a LogLevel member.
            return appropriateLogLevel;
        }
    }

    /// <summary>
    /// Class to handle tripos log messages.
    /// </summary>
    public class LogMessageEventArgs : EventArgs
    {
        /// <summary>
        /// A new triPOS Log Message.
        /// </summary>
        /// <param name="message">The Log message.</param>
        /// <param name="ex">The exception.</param>
        /// <param name="level">The log level.</param>
        public LogMessageEventArgs(string message, Exception ex, LogLevel level)
        {
            Message = message;
            Exception = ex;
            LogLevel = level;
        }

        /// <summary>
        /// The Exception.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// The <see cref="LogLevel"/>.
        /// </summary>
        public LogLevel LogLevel { get; set; }

        /// <summary>
        /// The Message.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// A class to implement the Log4net pattern layout.
    /// </summary>
    public class TriPosPatternLayout : PatternLayout
    {
        /// <summary>
        /// Gets the header.  Override this to prepend assembly info to the log files.
        /// </summary>
        public override string Header => TriPosAssemblyInformation.GetAssemblyInformation();
    }

    /// <summary>
    /// A class to implement the Log4net Console Appender.
    /// </summary>
    public class TriPosConsoleAppender : ConsoleAppender
    {
        /// <summary>
        /// Call base append method.
        /// </summary>
        /// <param name="loggingEvent">The logging event.</param>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // Setting "loggingMessage" here lets a layout pattern print just the payload instead
            // of the whole object.
            var properties = loggingEvent.Properties;
            if (loggingEvent.MessageObject is LoggingObject loggingObject)
            {
                // A string payload is used as is; anything else is written as single-line JSON. A
                // null payload becomes the text "null".
                properties["loggingMessage"] = loggingObject.MessageObject as string
                    ?? JsonConvert.SerializeObject(loggingObject.MessageObject, Formatting.None);
            }
            else
            {
                // Plain messages, such as the non-cloud strings, are usually strings and pass
                // through unchanged.
                properties["loggingMessage"] = loggingEvent.MessageObject as string
                    ?? JsonConvert.SerializeObject(loggingEvent.MessageObject, Formatting.None);
            }

            // Log it.
            base.Append(loggingEvent);
        }
    }

    /// <summary>
    /// A class to implement the Log4net Rolling File Appender.
    /// </summary>
    public class TriPosRollingFileAppender : RollingFileAppender
    {
        /// <summary>
        /// Call base append method.
        /// </summary>
        /// <param name="loggingEvent">The logging event.</param>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // This appender uses the same "loggingMessage" rule as the console appender, so both
            // outputs print identical payload text.
            var properties = loggingEvent.Properties;
            if (loggingEvent.MessageObject is LoggingObject loggingObject)
            {
                // A string payload is kept; any other payload is serialized as single-line JSON,
                // and null becomes "null".
                properties["loggingMessage"] = loggingObject.MessageObject as string
                    ?? JsonConvert.SerializeObject(loggingObject.MessageObject, Formatting.None);
            }
            else
            {
                properties["loggingMessage"] = loggingEvent.MessageObject as string
                    ?? JsonConvert.SerializeObject(loggingEvent.MessageObject, Formatting.None);
            }

            // Log it.
            base.Append(loggingEvent);
        }
    }
}
