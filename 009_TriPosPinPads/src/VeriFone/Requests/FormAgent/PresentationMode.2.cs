/*
 * Plain codes from 1 to 6, not bit flags. RightToLeft is 3, the same number as Normal |
 * LeftToRight.
 */
namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public enum PresentationMode
    {
        Normal = 0x1,
        LeftToRight = 0x2,
        RightToLeft = 0x3,
        TopDown = 0x4,
        BottomUp = 0x5,
        Fade = 0x6,
    }
}
