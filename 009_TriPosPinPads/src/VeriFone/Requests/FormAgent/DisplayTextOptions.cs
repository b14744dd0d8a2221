/*
 * Bit flags for how displayed text is drawn.
 */
using System;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    [Flags]
    public enum  DisplayTextOptions
    {
        /// <summary>
        /// Each value is a distinct bit, so options combine with OR; for example, Visible |
        /// AutoWrap is 0x4001. Bits 0x4 through 0x100 have no member.
        /// </summary>
        Visible = 0x1,
        BorderVisible = 0x2,
        DisplayBorderWithScrollbars = 0x200,
        VerticalScrollbar = 0x400,
        HorizontalScrollbar = 0x800,
        StripLeadingBlanks = 0x1000,
        IgnoreHeight = 0x2000,
        AutoWrap = 0x4000,
        TransparentBackground = 0x8000,
    }
}
