using System;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// CVM steps performed during EMV transaction
    /// </summary>
    [Flags]
    public enum CvmPerformed
    {
        /// <summary>
        /// No CVM performed.
        /// </summary>
        None = 0,

        /// <summary>
        /// Offline pin verified.
        /// </summary>
        OfflinePin = 1,

        /// <summary>
        /// Online pin verified.
        /// </summary>
        OnlinePin = 2,

        /// <summary>
        /// Signature verified.
        /// </summary>
        Signature = 4,

        NoCvmRequired = 8,
        PinAndSignature = OnlinePin | Signature,
        PinVerified = OfflinePin | OnlinePin,
    }
}
