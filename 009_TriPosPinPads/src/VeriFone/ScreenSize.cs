/*
 * Holds a screen width and height that only this assembly can set.
 */
namespace TriPos.PinPads.VeriFone
{
    using TriPos.Shared.Exceptions;

    public class ScreenSize
    {
        internal int Width { get; set; }

        internal int Height { get; set; }
    } 
}
