/*
 * Extends the pin pad display with clearing and with a flag that says whether multi-line text is
 * supported. IDisplayCapable exposes the display.
 */
using System.Threading.Tasks;
using TriPos.PinPads.Display;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IDisplay : IPinPadDisplay
    {
        Task ClearAsync();
        bool MultiLineSupported { get; }
    }

    public interface IDisplayCapable
    {
        IDisplay Display { get; set; }
    }
}
