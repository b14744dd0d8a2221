/*
 * Holds the postal code string entered for a null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class NullPinPadGetPostalCodeEntryBeginningEventArgs
    {
        public string EnteredPostalCode { get; set; }
    }
}
