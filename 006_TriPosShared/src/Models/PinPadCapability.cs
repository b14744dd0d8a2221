/*
 * Records which card entry methods a PIN pad supports: contactless chip, contact chip, contactless
 * magnetic stripe, swipe and keyed. The constructor fixes all five flags.
 */
namespace TriPos.Shared.Models
{
	public class PinPadCapability
	{
		/// <summary>
		/// The arguments follow the order of the properties below, so two swapped booleans would
		/// still compile.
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
