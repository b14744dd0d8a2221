/*
 * Carries the identity fields shared by service requests and can copy them from another request.
 */
using System;
using System.Runtime.Serialization;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Common
{
    [DataContract]
    public class BaseServiceRequest : IApiServiceRequest, IServiceRequest
    {
        [DataMember]
        public Guid RequestId { get; set; }

        [DataMember]
        public Guid CommandId { get; set; }

        [DataMember]
        public string AcceptorId { get; set; }

        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int LaneId { get; set; }

        /// <summary>
        /// A null source leaves everything unchanged. AcceptorId is overwritten only when the
        /// source value is not blank, and AccountId only when the source value is not zero, so
        /// existing values survive empty input. CommandId and RequestId are always copied, even
        /// when they are Guid.Empty. LaneId is never copied.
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
        }

        public override string ToString()
        {
            // A null AcceptorId prints as empty text.
            return $"AccountId: {AccountId}, AcceptorId: {AcceptorId ?? ""}, RequestId: {RequestId}, CommandId: {CommandId}, LaneId: {LaneId}";
        }
    }
}
