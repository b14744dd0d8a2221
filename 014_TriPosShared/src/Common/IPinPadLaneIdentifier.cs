/*
 * Extends lane identity with the pin pad's id and type, both settable.
 */
using TriPos.Shared.Requests;

namespace TriPos.Shared.Common
{
    public interface IPinPadLaneIdentifier : ILaneIdentifier, IRequestId
    {
        int PinPadID { get; set; }
        PinPadType PinPadType { get; set; }
    }
}
