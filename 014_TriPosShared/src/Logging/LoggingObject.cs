/*
 * Carries the context fields attached to a log entry, with subclasses for pin-pad and connection
 * events. ToString and FormatDetailMessage share one prefix of request id, source file name,
 * method and action, and differ only in whether MessageObject or a passed message ends the line.
 */
using System;
using System.IO;
using System.Net;

namespace TriPos.Shared.Logging
{
    public class LoggingObject
    {
        public Guid? RequestId { get; set; }
        public Guid? CommandId { get; set; }
        public string SourceFilePath { get; set; }
        public string MethodName { get; set; }
        public string Action { get; set; }
        public string ExpressResponseCode { get; set; }
        public object MessageObject { get; set; }
        public string AcceptorId { get; set; }
        public int AccountId { get; set; }
        public int LaneId { get; set; }
        public string ApplicationId { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public decimal Amount { get; set; }
        public string APIEndpoint { get; set; }
        public string TransactionId { get; set; }
        public string SocketKey { get; set; }

        public override string ToString()
        {
            // Example: RequestId null, SourceFilePath src/Sale.cs, MethodName Run, Action Go and
            // MessageObject hi give " Sale.cs.Run:Go hi", with a leading space left by the empty
            // id.
            return $"{RequestId} {Path.GetFileName(SourceFilePath)}.{MethodName}:{Action} {MessageObject}";
        }

        public string FormatDetailMessage(string message)
        {
            // Null or empty messages return null rather than a bare prefix.
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }
            return $"{RequestId} {Path.GetFileName(SourceFilePath)}.{MethodName}:{Action} {message}";
        }
    }

    public class PinPadIdLoggingObject : LoggingObject
    {
        /// <summary>
        /// Set in the constructor, so an object initializer can still override Action.
        /// </summary>
        public PinPadIdLoggingObject()
        {
            Action = "PIN Pad Communication";
        }

        public string PinPadIp { get; set; }
        public string PinPadHostPort { get; set; }
    }

    public class PinPadLoggingObject : LoggingObject
    {
        public string SerialNumber { get; set; }
        public string ModelNumber { get; set; }
        public int PinPadId { get; set; }
    }

    public class PinPadEventLoggingObject : PinPadLoggingObject
    {
        public PinPadEventLoggingObject()
        {
            Action = "PIN Pad Event";
        }
        public PinPadEventType PinPadEvent { get; set; }
    }

    public class ConnectionLoggingObject : LoggingObject
    {
        public string SerialNumber { get; set; }
        public PinPadEventType PinPadEventType { get; set; }
    }
}
