using System;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Interface for the combination of LaneId and PinPadId but not as a key, this is meant for lane and PinPadIds in Set/Get LaneToPinPadMappings request and response
    /// </summary>
    public interface IPinPadLaneIdentifier : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Pin Pad ID
        /// </summary>
        int PinPadID { get; set; }

        /// <summary>
        /// Pin Pad Type
        /// </summary>
        PinPadType PinPadType { get; set; }
    }
}
