/*
 * Wraps one named log4net logger in static helpers that tag each entry with the caller's file and
 * member name, and with request, command, acceptor and account identifiers when a caller supplies
 * them. The level methods turn their request argument into ids or a request object and pass
 * everything to the private HandleLog overloads. HandleLog drops entries that have neither a
 * message nor an exception, builds a LoggingObject and hands it to LogHandleLog. LogHandleLog
 * writes the object as-is in the cloud and as flattened text elsewhere, then raises OnLog for
 * enabled levels. The raw, transaction and pin pad helpers build richer objects and write them
 * straight to the logger, skipping that pipeline.
 */
using log4net;
using System;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.Shared.Logging
{
    public static class Log
    {
        #region Fields

        /// <summary>
        /// Logger provides Logging facilities
        /// </summary>
        public static readonly ILog Logger = LogManager.GetLogger("triPOS");

        public static bool IsRunningUnitTests { get; set; } = false;

        /// <summary>
        /// Custom level named CERT with numeric rank 100, shared by Init and Certification. log4net
        /// compares this rank with the configured threshold, so IsEnabledFor and the appenders use
        /// that number to decide whether certification entries pass.
        /// </summary>
        private static Level _certificationLevel = new Level(100, "CERT");

        #endregion

        #region Initialize

        /// <summary>
        /// Initializes the log.
        /// </summary>
        public static void Init()
        {
            // custom log4net Certification level
            LogManager.GetRepository().LevelMap.Add(_certificationLevel);

            // Written through the normal Certification path right after the level is added to the
            // repository's level map. It therefore passes the empty-message check and reaches
            // OnLog subscribers whenever CERT is enabled.
            Certification("[Application Initialization(Log.Init())]");
        }

        #endregion
        /// <summary>
        /// Raised by BubbleLogMessageIfAppropriate, with a null sender, for entries written through
        /// LogHandleLog at an enabled level. Entries from the Multi Params helpers call the logger
        /// directly and never raise it.
        /// </summary>
        public static event EventHandler<LogMessageEventArgs> OnLog;

        #region Private Methods

        /// <summary>
        /// Uses the Log type itself as the caller boundary for the overload below.
        /// </summary>
        internal static void LogHandleLog(string message, Level level, LoggingObject lo, Exception ex = null)
        {
            LogHandleLog(typeof(Log), message, level, lo, ex);
        }

        /// <summary>
        /// log4net uses callerStackBoundaryDeclaringType to find the calling frame when it records
        /// location information. On both branches the entry is written first and subscribers are
        /// notified afterwards.
        /// </summary>
        internal static void LogHandleLog(Type callerStackBoundaryDeclaringType, string message, Level level, LoggingObject lo, Exception ex = null)
        {
            if (EnvironmentUtility.IsCloud())
            {
                // In the cloud the structured LoggingObject is the message object itself, so a
                // null lo logs a null message and the message string is not written here.
                Logger.Logger.Log(callerStackBoundaryDeclaringType, level, lo, ex);
            }
            else
            {
                // Fallback chain: when lo is present, FormatDetailMessage(message) is used, or
                // lo.ToString() if that returns null. When lo is null, both ?. expressions yield
                // null and the plain message is logged.
                Logger.Logger.Log(callerStackBoundaryDeclaringType, level, lo?.FormatDetailMessage(message) ?? lo?.ToString() ?? message, ex);
            }

            // Subscribers receive the raw message and exception, not the formatted text the logger
            // wrote.
            BubbleLogMessageIfAppropriate(message, level, ex);
        }

        internal static void LogAction(LoggingObject lo)
        {
            // Uses Log as the caller boundary.
            LogAction(typeof(Log), lo);
        }

        /// <summary>
        /// Both branches log at Debug. In the cloud lo is passed through with a null message.
        /// Locally lo is rendered to a string first and passed with no LoggingObject, so lo must
        /// not be null there or ToString throws.
        /// </summary>
        internal static void LogAction(Type callerStackBoundaryDeclaringType, LoggingObject lo)
        {
            if (EnvironmentUtility.IsCloud())
            {
                LogHandleLog(callerStackBoundaryDeclaringType, null, Level.Debug, lo);
            }
            else
            {
                // Because lo is passed as null, LogHandleLog's fallback chain ends at this
                // already-rendered string.
                LogHandleLog(callerStackBoundaryDeclaringType, lo.ToString(), Level.Debug, null);
            }
        }

        internal static void LogActionVerbose(LoggingObject lo, Type callerStackBoundaryDeclaringType = null)
        {
            // Logs lo at Verbose with a null message, through the overload that uses Log as its
            // boundary. OnLog subscribers therefore get a null message, and in the cloud lo is
            // written as the object.
            LogHandleLog(null, Level.Verbose, lo);
        }

        /// <summary>
        /// Determines whether any of the arguments are invalid.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The ex.</param>
        /// <returns></returns>
        internal static bool AnyArgumentsAreInvalid(string message, Exception ex = null)
        {
            // True only when both are missing. An empty message paired with an exception still
            // counts as valid, and so does any non-empty message.
            return string.IsNullOrEmpty(message) && ex == null;
        }

        /// <summary>
        /// Forwards an entry that has already been written to OnLog subscribers.
        /// </summary>
        internal static void BubbleLogMessageIfAppropriate(string message, Level level, Exception ex = null)
        {
            // exit if log level is too low, but no problem if no-one is listening
            if (!Logger.Logger.IsEnabledFor(level) || OnLog == null)
            {
                return;
            }


            // ConvertToLogLevel maps the log4net level onto the level type that
            // LogMessageEventArgs carries.
            var logMessageEventArgs = new LogMessageEventArgs(message, ex, level.ConvertToLogLevel());

            // The sender is null because the class is static. Handlers run synchronously, so an
            // exception thrown by a subscriber propagates out of the logging call that triggered
            // it.
            OnLog(null, logMessageEventArgs);
        }

        #endregion

        #region Debug

        /// <summary>
        /// The compiler fills sourceFilePath and methodName at each call site, which is how every
        /// entry in this class records its real caller.
        /// </summary>
        public static void Debug(
                string message,
                IRequestId request = null,
                Exception ex = null,
                [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // A null request, or a RequestId that does not parse as a Guid, gives a null id. The
            // entry is still written, just without the id; for example, RequestId "abc" logs with
            // RequestId null.
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            HandleLog(message, Level.Debug, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Debug(
                string message,
                Guid requestId,
                [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // The id is already a Guid, so no parsing or null handling is needed.
            HandleLog(message, Level.Debug, sourceFilePath, methodName, requestId);
        }

        #endregion

        #region Error

        public static void Error(string message,
                    Exception ex,
                    Guid? requestId = null,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Carries both the caller's message and the exception, with an optional id.
            HandleLog(message, Level.Error, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Error(string message,
            Guid? requestId = null,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Message only; the command id is left null.
            HandleLog(message, Level.Error, sourceFilePath, methodName, requestId);
        }

        public static void Error(Exception ex,
            Guid? requestId = null,
            Guid? commandId = null,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // The exception's message becomes the entry text. If ex is null, both message and
            // exception are null and AnyArgumentsAreInvalid drops the entry.
            HandleLog(ex?.Message, Level.Error, sourceFilePath, methodName, requestId, commandId, ex);
        }

        public static void Error(string message,
                    Exception ex,
                    IRequestId request,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Same Guid parsing as in Debug: an unparsable or missing id just leaves RequestId
            // null.
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            HandleLog(message, Level.Error, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Error(string message,
                    IRequestId request,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Same parsing, with no exception attached.
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            HandleLog(message, Level.Error, sourceFilePath, methodName, requestId);
        }

        public static void Error(Exception ex,
                    IRequestId request,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            // Uses the exception's message as the text, plus the parsed id. A null ex again leads
            // to nothing being logged.
            HandleLog(ex?.Message, Level.Error, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Error(string message,
                    IServiceRequest request,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // IServiceRequest already exposes Guid ids, so they pass straight through with the
            // command id. A null request leaves both null and still logs.
            HandleLog(message, Level.Error, sourceFilePath, methodName, request?.RequestId, request?.CommandId);
        }

        public static void Error(Exception ex,
                   IApiServiceRequest request,
                   [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                   [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Routed to the IApiServiceRequest overload of HandleLog, which also records acceptor
            // and account, but drops the entry when request is null.
            HandleLog(ex?.Message, Level.Error, sourceFilePath, methodName, request, ex);
        }

        public static void Error(string message,
                    Exception ex,
                    IApiServiceRequest request,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Same routing as above, with a caller-supplied message in place of the exception's.
            HandleLog(message, Level.Error, sourceFilePath, methodName, request, ex);
        }

        #endregion

        #region Fatal

        public static void Fatal(string message,
                    Exception ex,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Fatal entry with no request or command context.
            HandleLog(message, Level.Fatal, sourceFilePath, methodName, null, null, ex);
        }

        public static void Fatal(string message,
                    Exception ex,
                    IRequestId request,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            // Same Guid parsing as in Debug before logging at Fatal.
            HandleLog(message, Level.Fatal, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Fatal(
                string message,
                IServiceRequest request = null,
                [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Passes the request's own Guid ids; a null request still logs, just without ids.
            HandleLog(message, Level.Fatal, sourceFilePath, methodName, request?.RequestId, request?.CommandId);
        }

        #endregion

        #region Info

        public static void Info(
                    string message,
                    Exception ex,
                    IRequestId request = null,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Same Guid parsing, at Info.
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            HandleLog(message, Level.Info, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Info(string message,
            Guid? requestId = null,
            Guid? commandId = null,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // The only Info overload that takes a command id directly.
            HandleLog(message, Level.Info, sourceFilePath, methodName, requestId, commandId);
        }

        public static void Info(string message,
            IRequestId request,
            Exception ex = null,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            // Same parsing as the first Info overload; here the exception is optional.
            HandleLog(message, Level.Info, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Info(
                    string message,
                    IApiServiceRequest request,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Uses the IApiServiceRequest builder, so a null request means nothing is logged.
            HandleLog(message, Level.Info, sourceFilePath, methodName, request);
        }

        #endregion

        #region Trace

        public static void Trace(
                        string message,
                        Exception ex = null,
                        [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                        [System.Runtime.CompilerServices.CallerMemberName] string methodName = "" )
        {
            // Trace entry without request context.
            HandleLog(message, Level.Trace, sourceFilePath, methodName, null, null, ex);
        }

        public static void Trace(
                        string message,
                        Guid requestId,
                        Exception ex = null,
                        [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                        [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Takes an already-parsed id.
            HandleLog(message, Level.Trace, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Trace(
                string message,
                IRequestId request,
                Exception ex = null,
                [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Same Guid parsing as in Debug before logging at Trace.
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            HandleLog(message, Level.Trace, sourceFilePath, methodName, requestId, null, ex);
        }

        #endregion

        #region Enter / Exit

        /// <summary>
        /// Traces that the calling method was entered, for the given request.
        /// </summary>
        public static void Enter(
                Guid requestId,
                [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Passes the caller info on explicitly. Otherwise the compiler would record Enter
            // itself as the member name instead of the method that called Enter.
            Trace("Enter", requestId, null, sourceFilePath, methodName);
        }

        public static void Enter(
                IRequestId request,
                [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Same as above; the IRequestId overload of Trace parses the id.
            Trace("Enter", request, null, sourceFilePath, methodName);
        }

        /// <summary>
        /// Traces that the calling method is left, for the given request.
        /// </summary>
        public static void Exit(
                Guid requestId,
                [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Forwards caller info so the exiting method, not Exit, is recorded.
            Trace("Exit", requestId, null, sourceFilePath, methodName);
        }

        public static void Exit(
                IRequestId request,
                [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Same forwarding, with the id parsed by the IRequestId overload of Trace.
            Trace("Exit", request, null, sourceFilePath, methodName);
        }

        #endregion

        #region Warn

        public static void Warn(
                    string message,
                    Exception ex,
                    Guid? requestId = null,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Warn with a required exception and an optional id.
            HandleLog(message, Level.Warn, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Warn(
                    string message,
                    Guid requestId,
                    Exception ex = null,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Warn with a required, already-parsed id and an optional exception.
            HandleLog(message, Level.Warn, sourceFilePath, methodName, requestId, null, ex);
        }

        public static void Warn(
               string message, IServiceRequest request = null,
               [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
               [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Uses the request's Guid ids and command id; a null request still logs.
            HandleLog(message, Level.Warn, sourceFilePath, methodName, request?.RequestId, request?.CommandId);
        }

        public static void Warn(
                    string message,
                    IRequestId request,
                    [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
                    [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            var requestId = request == null || !Guid.TryParse(request.RequestId, out Guid requestIdResult) ? (Guid?)null : requestIdResult;
            // Same Guid parsing as in Debug before logging at Warn.
            HandleLog(message, Level.Warn, sourceFilePath, methodName, requestId);
        }

        #endregion

        #region Certification

        public static void Certification(
               string message,
               [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
               [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Uses the id-free HandleLog overload at the custom CERT level, so these entries never
            // carry request ids.
            HandleLog(message, _certificationLevel, sourceFilePath, methodName);
        }

        #endregion

        #region Multi Params

        public static void LogRawRequest(
            RawLoggingObject request,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // A null request still produces an entry: the ids come out null and AccountId falls
            // back to 0 through ??.
            var lo = new LoggingObject
            {
                RequestId = request?.RequestId,
                AcceptorId = request?.AcceptorId,
                AccountId = request?.AccountId ?? 0,
                MessageObject = request?.RawString,
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                Action = "Raw Request"
            };
            // Written directly at Info, bypassing HandleLog. There is no empty-message check, no
            // cloud/local split and no OnLog event, and log4net renders the LoggingObject itself.
            Logger.Info(lo);
        }

        public static void LogRawResponse(
            RawLoggingObject request,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            var lo = new LoggingObject
            {
                RequestId = request?.RequestId,
                AcceptorId = request?.AcceptorId,
                AccountId = request?.AccountId ?? 0,
                MessageObject = request?.RawString,
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                Action = "Raw Response"
            };
            // Same path as LogRawRequest; only the Action text differs.
            Logger.Info(lo);
        }


        public static void LogTransactionEntry(
            ITransactionSignature transactionSignature,
            object dto,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // transactionSignature is dereferenced without a check, so it must not be null. The
            // entry record leaves out lane, amount, application, status, response code and
            // transaction id, which the exit records add.
            var lo = new TransactionLoggingObject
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
            // Direct Info write, with no OnLog event.
            Logger.Info(lo);
        }

        public static void LogTransactionExit(
            ITransactionSignature transactionSignature,
            object dto,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // The exit record copies every signature field, including the outcome fields set by
            // the time the call returns.
            var lo = new TransactionLoggingObject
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
            // Direct Info write, skipping HandleLog.
            Logger.Info(lo);
        }

        public static void LogTransactionExitError(
            ITransactionSignature transactionSignature,
            object dto,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Identical to LogTransactionExit, including Action "API Exit", so only the Error
            // level written below distinguishes a failed exit.
            var lo = new TransactionLoggingObject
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
            // Logged at Error, which makes these exits pass thresholds that would filter Info.
            Logger.Error(lo);
        }

        public static void PinPadEvent(
            IApiServiceRequest request,
            int laneId,
            int pinPadId,
            string serialNumber,
            string modelNumber,
            PinPadEventType eventType,
            string action = "",
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            // request is dereferenced directly, so it must not be null. This overload records the
            // request id but no socket key.
            var lo = new PinPadEventLoggingObject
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
            // Direct Info write, like the other structured helpers.
            Logger.Info(lo);
        }

        public static void PinPadEvent(
           int accountId,
           string acceptorId,
           int laneId,
           int pinPadId,
           string serialNumber,
           string modelNumber,
           PinPadEventType eventType,
           string socketKey,
           string action = "",
           [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
           [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            // The request-free overload: it carries no request id but does record the socket key.
            var lo = new PinPadEventLoggingObject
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
            Logger.Info(lo);
        }

        public static void PinPadCommunication(
            Guid? requestId,
            string message,
            int accountId,
            string acceptorId,
            string socketKey,
            string pinPadIp,
            string pinPadHostPort,
            string action = "",
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            // Records the pin pad's address and host port next to the message text; requestId may
            // be null.
            var lo = new PinPadIdLoggingObject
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
            Logger.Info(lo);
        }

        /// <summary>
        /// Builds the entry from an API request, adding acceptor and account to the ids. It first
        /// drops entries with neither message nor exception, then entries with no request, so a
        /// null request loses even an exception.
        /// </summary>
        private static void HandleLog(string message, Level level, string sourceFilePath, string methodName, IApiServiceRequest request, Exception ex = null)
        {
            if (AnyArgumentsAreInvalid(message, ex))
            {
                return;
            }
            if (request == null)
            {
                return;
            }

            // Action stays empty for ordinary level entries; only the structured helpers set it.
            var lo = new LoggingObject
            {
                RequestId = request.RequestId,
                CommandId = request.CommandId,
                AcceptorId = request.AcceptorId,
                AccountId = request.AccountId,
                MessageObject = message,
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                Action = string.Empty
            };

            // Goes through the overload that uses Log as the caller boundary.
            LogHandleLog(message, level, lo, ex);

        }

        /// <summary>
        /// Id-only builder used by most level methods; acceptor and account stay unset on the
        /// LoggingObject.
        /// </summary>
        private static void HandleLog(string message, Level level, string sourceFilePath, string methodName, Guid? requestId = null, Guid? commandId = null, Exception ex = null)
        {
            if (AnyArgumentsAreInvalid(message, ex))
            {
                return;
            }

            var lo = new LoggingObject
            {
                RequestId = requestId,
                CommandId = commandId,
                MessageObject = message,
                MethodName = methodName,
                SourceFilePath = sourceFilePath,
                Action = string.Empty
            };

            // Same caller boundary and bubbling as the request-based overload.
            LogHandleLog(message, level, lo, ex);
        }

        #endregion
    }
}
