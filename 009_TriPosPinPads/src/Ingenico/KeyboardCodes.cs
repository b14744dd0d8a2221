namespace TriPos.PinPads.Ingenico
{
    /// <summary>
    /// Key codes an Ingenico pad returns for its keypad keys.
    /// </summary>
    public static class KeyboardCodes
    {
        /// <summary>
        /// The green Enter key (carriage return).
        /// </summary>
        public const byte Enter = 0x0D;
    }
}
