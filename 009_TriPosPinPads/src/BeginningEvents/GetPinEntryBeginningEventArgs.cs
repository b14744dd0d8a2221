/*
 * Carries the account number and length limits for a PIN prompt. The constructor sets the limits
 * to a minimum of 4 and a maximum of 12.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class GetPinEntryBeginningEventArgs : BeginningEventArgs
    {
        public GetPinEntryBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
            CommonInitialization();
        }

        public string AccountNumber { get; set; }

        public int MaximumEntry { get; set; }

        public int MinimumEntry { get; set; }

        private void CommonInitialization()
        {
            MinimumEntry = 4;
            MaximumEntry = 12;
        }
    }
}
