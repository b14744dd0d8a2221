/*
 * Base for service responses: a response type, optional exception details, and the same identity
 * fields as a request. A handler can copy identity from the request it answers through
 * MapIdentityProperties.
 */
using System;
using System.Runtime.Serialization;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Common
{
    [DataContract]
    public class BaseServiceResponse : IApiServiceRequest, IServiceRequest
    {
        public BaseServiceResponse()
        {
        }

        /// <summary>
        /// Builds an error response that stores the exception's full type name and its ToString
        /// text, which includes the message and stack trace. Passing a null ex throws
        /// NullReferenceException at the GetType call.
        /// </summary>
        protected BaseServiceResponse(Exception ex)
        {
            ResponseType = ResponseType.Error;
            ExceptionType = ex.GetType().ToString();
            RawException = ex.ToString();
        }

        [DataMember]
        public ResponseType ResponseType { get; set; }

        [DataMember]
        public string ExceptionType { get; set; }

        [DataMember]
        public string RawException { get; set; }


        [DataMember]
        public Guid RequestId { get; set; }

        [DataMember]
        public Guid CommandId { get; set; }
 
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public string AcceptorId { get; set; }

        [DataMember]
        public int LaneId { get; set; }

        /// <summary>
        /// Follows the same rules as BaseServiceRequest.MapIdentityProperties: null is ignored, and
        /// blank or zero values do not overwrite AcceptorId or AccountId. LaneId is also filled
        /// from the request when possible.
        /// </summary>
        public void MapIdentityProperties(IApiServiceRequest apiServiceRequest)
        {
            if (apiServiceRequest == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(apiServiceRequest.AcceptorId))
            {
                AcceptorId = apiServiceRequest.AcceptorId;
            }

            if (apiServiceRequest.AccountId != 0)
            {
                AccountId = apiServiceRequest.AccountId;
            }

            CommandId = apiServiceRequest.CommandId;
            RequestId = apiServiceRequest.RequestId;

            // A lane already set on the response is kept. A lane of 0 counts as unset.
            if (LaneId == 0)
            {
                // The cast gives null for any source that is not a BaseServiceRequest or a
                // subclass of it; LaneId then stays 0.
                var baseServiceRequest = apiServiceRequest as BaseServiceRequest;
                if (baseServiceRequest != null)
                {
                    LaneId = baseServiceRequest.LaneId;
                }
            }
        }

        public override string ToString()
        {
            // The braces around the quoted names only insert literal text. RawException can span
            // several lines, so the resulting string can too.
            return $"{"ResponseType"}: {ResponseType}," +
                   $" ExceptionType: {ExceptionType}, RawException: {RawException}" +
                   $" {"AccountId"}: {AccountId}," +
                   $" AcceptorId: {AcceptorId}," +
                   $" {"RequestId"}: {RequestId}," +
                   $" {"CommandId"}: {CommandId}," +
                   $" {"LaneId"}: {LaneId}";
        }
    }
}
