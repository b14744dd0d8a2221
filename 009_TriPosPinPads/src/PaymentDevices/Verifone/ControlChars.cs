namespace TriPos.PinPads.PaymentDevices.Verifone
{
    /// <summary>
    /// Control characters that separate the fields of an XPI reply.
    /// </summary>
    public static class ControlChars
    {
        public const char FS = (char)0x1C;
    }
}
