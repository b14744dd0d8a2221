using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Request a captured signature from a consumer
    /// </summary>
    public class SignatureRequestDto : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Gets or sets the Lane Id
        /// </summary>
        /// <value>The lane id.</value>
        public int LaneId { get; set; }
        /// <summary>
        /// Gets or sets the Acceptor Id
        /// </summary>
        /// <value>The acceptor id.</value>
        public string AcceptorId { get; set; }
        /// <summary>
        /// Gets or sets the Account Id
        /// </summary>
        /// <value>The account id.</value>
        public string AccountId { get; set; }
        /// <summary>
        /// Gets or sets the Request Id
        /// </summary>
        /// <value>The request id.</value>
        public string RequestId { get; set; }
        /// <summary>
        /// Gets or sets the Display Timed Message
        /// </summary>
        /// <value><c>true</c> if display timed message; otherwise, <c>false</c>.</value>
        public bool DisplayTimedMessage { get; set; }
        /// <summary>
        /// Gets or sets whether to return to idle after capturing the signature
        /// </summary>
        public bool GotoIdle { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureRequestDto"/> class.
        /// </summary>
        public SignatureRequestDto(ILaneIdentifier laneIdentifier)
        {
            // Identity is copied from the given lane identifier, and a null argument throws here.
            // The four copied values are no longer tied to the source object afterwards.
            AccountId = laneIdentifier.AccountId;
            AcceptorId = laneIdentifier.AcceptorId;
            LaneId = laneIdentifier.LaneId;
            RequestId = laneIdentifier.RequestId;
            // Sets again what the property initializer already set, so a signature request starts
            // out returning to idle.
            GotoIdle = true;
        }
    }
}
