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

        // Further names the callers use.
        TipEntry = 0x020,
        Chip = ContactIcc,
        ChipCard = ContactIcc,
        Contact = ContactIcc,
        ContactICC = ContactIcc,
        Contactless = ContactlessIcc,
        ContactlessCard = ContactlessIcc,
        ContactlessChip = ContactlessIcc,
        ContactlessICC = ContactlessIcc,
        ContactlessMSD = ContactlessMsd,
        DipEnetered = ContactIcc,
        Icc = ContactIcc,
        IccContact = ContactIcc,
        IccContactless = ContactlessIcc,
        Insert = ContactIcc,
        Key = Keyed,
        KeyedPresent = Keyed,
        MagneticStripe = Swiped,
        MagneticSwipe = Swiped,
        MagneticTapMsd = ContactlessMsd,
        Manual = Keyed,
        ManualEntered = Keyed,
        ManualEntry = Keyed,
        ManuallyEntered = Keyed,
        NotSpecified = None,
        QuickChip = ContactIcc,
        RFDevice = ContactlessIcc,
        SmartCard = ContactIcc,
        Swipe = Swiped,
        SwipeOrManualEntry = Swiped | Keyed,
        SwipedCapable = Swiped,
        SwipedCard = Swiped,
        SwipedOnly = Swiped,
        Tap = ContactlessIcc | ContactlessMsd,
        ToSearchForContactChipEntry = ContactIcc,
        ToSearchForContactlessChipEntry = ContactlessIcc,
        ToSearchForContactlessMsdEntry = ContactlessMsd,
        ToSearchForManualEntry = Keyed,
        ToSearchForMsrEntry = Swiped,
        UseEmvContactless = ContactlessIcc,
        UseSwipe = Swiped,
    }
}
