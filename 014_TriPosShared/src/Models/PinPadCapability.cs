/*
 * Records which card entry methods a PIN pad supports: contactless chip, contact chip, contactless
 * magnetic-stripe data, swipe and keyed. The flags are fixed at construction because their setters
 * are private.
 */
using ServiceStack;

namespace TriPos.Shared.Models
{
    public class PinPadCapability
    {
        /// <summary>
        /// The argument order must match the property order. Every argument is a bool, so swapping
        /// two compiles silently.
        /// </summary>
        public PinPadCapability(bool canDoContactlessIccCardEntry, bool canDoContactIccCardEntry, bool canDoContactlessMsdCardEntry, bool canDoSwipedCardEntry, bool canDoKeyedCardEntry)
        {
            CanDoContactlessIccCardEntry = canDoContactlessIccCardEntry;
            CanDoContactIccCardEntry = canDoContactIccCardEntry;
            CanDoContactlessMsdCardEntry = canDoContactlessMsdCardEntry;
            CanDoSwipedCardEntry = canDoSwipedCardEntry;
            CanDoKeyedCardEntry = canDoKeyedCardEntry;
        }

        public bool CanDoContactlessIccCardEntry { get; private set; }
        public bool CanDoContactIccCardEntry { get; private set; }
        public bool CanDoContactlessMsdCardEntry { get; private set; }
        public bool CanDoSwipedCardEntry { get; private set; }
        public bool CanDoKeyedCardEntry { get; private set; }
    }
}
