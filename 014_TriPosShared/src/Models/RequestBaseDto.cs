using ServiceStack;
using System.Diagnostics.CodeAnalysis;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Common request fields: credentials, application details, lane and terminal. Every request
    /// type derives from this.
    /// </summary>
    public class RequestBaseDto : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Echoed back to the caller so a response can be matched to its request.
        /// </summary>
        public string RequestId { get; set; }

        public string AcceptorId { get; set; }
        public string AccountId { get; set; }
        public string AccountToken { get; set; }
        public string ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public string AuthorizationSignature { get; set; }

        /// <summary>
        /// Together with the acceptor and account ids, this identifies the lane.
        /// </summary>
        public int LaneId { get; set; }
        /// <summary>
        /// If the client application wants the server to return log events for the 
        /// lane a request was made by setting ReturnLogs to true
        /// </summary>
        public bool ReturnLogs { get; set; }
        public string TerminalId { get; set; }
        public TestModeDto TestMode { get; set; }
    }
}
