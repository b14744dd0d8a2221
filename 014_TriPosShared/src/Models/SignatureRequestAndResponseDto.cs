/*
 * Defines the signature capture request, which copies lane identity from any ILaneIdentifier, and
 * a response that is fixed at construction because its setters are private.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    public class SignatureRequestDto : ILaneIdentifier, IRequestId
    {
        public SignatureRequestDto(ILaneIdentifier laneIdentifier)
        {
            AccountId = laneIdentifier.AccountId;
            AcceptorId = laneIdentifier.AcceptorId;
            LaneId = laneIdentifier.LaneId;
            RequestId = laneIdentifier.RequestId;
            // GotoIdle is already true from its initializer, which runs before this constructor
            // body; DisplayTimedMessage stays false unless set.
            GotoIdle = true; //Default 
        }
        public int LaneId { get; set; }
        public string AcceptorId { get; set; }
        public string AccountId { get; set; }
        public string RequestId { get; set; }
        public bool DisplayTimedMessage { get; set; }
        public bool GotoIdle { get; set; } = true;
    }

    public class SignatureResponseDto
    {
        /// <summary>
        /// Stores the arguments as given, including a null data array or a null format.
        /// </summary>
        public SignatureResponseDto(byte[] data, SignatureFormat? format, SignatureStatusCodeDto status, int laneId)
        {
            Data = data;
            Format = format;
            Status = status;
            LaneId = laneId;
        }

        public byte[] Data { get; private set; }
        public SignatureFormat? Format { get; private set; }
        public int LaneId { get; private set; }
        public SignatureStatusCodeDto Status { get; private set; }
    }
}
