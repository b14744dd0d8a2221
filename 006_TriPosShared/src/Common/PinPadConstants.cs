namespace TriPos.Shared
{
    /// <summary>
    /// Values shared by the PIN pad message parsers.
    /// </summary>
    public static class PinPadConstants
    {
        /// <summary>
        /// The field separator (FS, 0x1C) between the fields of a PIN pad response.
        /// </summary>
        public const char SeparatorField = (char)28;
    }
}
