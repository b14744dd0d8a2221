using System;
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Common identity and credential fields shared by terminal requests. It implements
    /// ILaneIdentifier and IRequestId, so lane and request handling can accept any derived request.
    /// </summary>
    public class RequestBaseDto : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Unique identifier provided to verify this request came from a valid source
        /// </summary>
        public string RequestId { get; set; }
        /// <summary>
        /// The unique identifier for the Merchant account. 
        /// This value is assigned by Global Payments when the merchant account is initially set up. 
        /// This value is usually 16 digits.
        /// </summary>
        public string AcceptorId { get; set; }
        /// <summary>
        /// The unique identifier assigned by Global Payments when we setup the certification of an application.
        /// <remarks>
        /// format (old): xxxxxxdfse-x-xxxx-xxxx-xxxxxxxxxxxx (in json)
        /// format (new): xxxxxxxxdfse-x-xxxx-xxxx-xxxxxxxxxxxx (in json)
        /// </remarks>
        /// </summary>
        public string AccountId { get; set; }
        /// <summary>
        /// The Account Token provided by the Global Payments Express Service Gateway
        /// </summary>
        public string AccountToken { get; set; }
        /// <summary>
        /// The unique identifier assigned by Global Payments when we setup the certification of your application.
        /// </summary>
        public string ApplicationId { get; set; }
        /// <summary>
        /// Text for the name of your application
        /// </summary>
        public string ApplicationName { get; set; }
        /// <summary>
        /// version of your application.
        /// </summary>
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// 16 character string used to validate the request (Not certified as of August 2018. Do not use.
        /// </summary>
        public string AuthorizationSignature { get; set; }
        /// <summary>
        /// The identifying number of the workstation (PinPad) processing the request.
        /// </summary>
        public int LaneId { get; set; }
        /// <summary>
        /// Logs are no longer supported. Always use false.
        /// </summary>
        public bool ReturnLogs { get; set; }
        /// <summary>
        /// The unique string representing a unique merchanty device assigned by Global Payments Express Servies at production setup
        /// Provided from the Global Payments Marketplace.
        /// </summary>
        public string TerminalId { get; set; }
        /// <summary>
        /// Selects test or live handling for the request; the meaning of each value is set by
        /// TestModeDto.
        /// </summary>
        public TestModeDto TestMode { get; set; }
    }
}
