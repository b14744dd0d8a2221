using System;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Entry Methods
    /// </summary>
    [Flags]
    public enum CardDataEntryMethods
    {
        /// <summary>
        /// No card entry methods
        /// </summary>
        None = 0,

        /// <summary>
        /// Card data entered via magnetic stripe
        /// </summary>
        Swiped = 0x01,

        /// <summary>
        /// Card data entered via manual keypad.
        /// </summary>
        Keyed = 0x02,

        /// <summary>
        /// Card data entered via contact Icc.
        /// </summary>
        ContactIcc = 0x04,

        /// <summary>
        /// Card data entered via contactless Icc
        /// </summary>
        ContactlessIcc = 0x08,

        /// <summary>
        /// Card data entered via contactless msd (magnetic stripe data)
        /// </summary>
        ContactlessMsd = 0x010,

        TipEntry = 0x020,
        SwipeOrManualEntry = Swiped | Keyed,
        Tap = ContactlessIcc | ContactlessMsd,
    }
}
