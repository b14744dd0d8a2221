/*
 * Carries the length limits for a security code prompt, set to a minimum of 3 and a maximum of 4,
 * and a nested object holding the null pin pad's entered code.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public class GetSecurityCodeEntryBeginningEventArgs : BeginningEventArgs
    {
        public GetSecurityCodeEntryBeginningEventArgs(BeginningEventAction action)
            : base(action)
        {
            CommonInitialization();
        }

        public int MaximumEntry { get; set; }

        public int MinimumEntry { get; set; }

        public NullPinPadGetSecurityCodeEntryBeginningEventArgs NullPinPadGetSecurityCodeEntryBeginningEventArgs { get; set; }

        /// <summary>
        /// Runs inside the constructor, so an object initializer that sets either limit still
        /// overrides these defaults.
        /// </summary>
        private void CommonInitialization()
        {
            MinimumEntry = 3;
            MaximumEntry = 4;
        }
    }
}
