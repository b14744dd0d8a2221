namespace TriPos.Shared.Wrappers
{
    /// <summary>
    /// ASCII control characters that frame PIN pad packets.
    /// </summary>
    public static class Control
    {
        public const byte Stx = 0x02;
        public const byte Etx = 0x03;
        public const byte Eot = 0x04;
        public const byte Ack = 0x06;
        public const byte Nak = 0x15;
    }
}
