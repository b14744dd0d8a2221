/*
 * An RGB color of three bytes; White (all 0xFF) and Black (all 0x00) return a new value on each
 * read.
 */
namespace TriPos.PinPads.Common
{
    public struct PinPadColor
    {
        public static PinPadColor White
        {
            get
            {
                return new PinPadColor(0xFF, 0xFF, 0xFF);
            }
        }

        public static PinPadColor Black
        {
            get
            {
                return new PinPadColor(0x00, 0x00, 0x00);
            }
        }

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public PinPadColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }
}
