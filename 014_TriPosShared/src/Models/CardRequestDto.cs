using ServiceStack;
using TriPos.Shared.Common;
using TriPos.Shared.Payments;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Base class to capture card data regardless of card type and card entry method.
    /// </summary>
    public class CardRequestDto : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// The setters are private, so these ids cannot be assigned from outside the class.
        /// </summary>
        public virtual string AccountId { get; private set; }
        public virtual string AcceptorId { get; private set; }
        public virtual int LaneId { get; private set; }

        /// <summary>
        /// This is a value used to identify the request made by the consumer.  It is not tracked by the server and has no business use as a part of the request.  It is returned as part of the response however.
        /// </summary>
        public virtual string RequestId { get; set; }

        /// <summary>
        /// Asks for the card data to be returned in encrypted form as well.
        /// </summary>
        public bool IsEncryptedDataNeeded { get; set; }

        /// <summary>
        /// Set to read a non-financial card, such as a loyalty card, instead of a payment card.
        /// </summary>
        public bool IsNonFinancialCardRead { get; set; }
        /// <summary>
        /// Requests manual card entry; the member keeps its given spelling.
        /// </summary>
        public bool InokeManualEntry { get; set; }
    }
}
