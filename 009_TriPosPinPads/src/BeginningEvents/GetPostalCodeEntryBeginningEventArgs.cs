/*
 * Carries the length limits for a postal code prompt, set to a minimum of 5 and a maximum of 9,
 * and a nested object holding an entered postal code for the null pin pad.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class GetPostalCodeEntryBeginningEventArgs : BeginningEventArgs
    {
        public GetPostalCodeEntryBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
            CommonInitialization();
        }

        public int MaximumEntry { get; set; }

        public int MinimumEntry { get; set; }

        /// <summary>
        /// Runs inside the constructor, so an object initializer that sets either limit still
        /// overrides these defaults.
        /// </summary>
        private void CommonInitialization()
        {
            MinimumEntry = 5;
            MaximumEntry = 9;
        }

        public NullPinPadGetPostalCodeEntryBeginningEventArgs NullPinPadGetPostalCodeEntryBeginningEventArgs { get; set; }
    }
}
