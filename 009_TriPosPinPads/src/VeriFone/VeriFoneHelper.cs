/*
 * Holds a fixed table of display dimensions in pixels, built once per instance; callers read the
 * array by position, so its order matters.
 */
using System.Net.Sockets;
using System.Timers;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.VeriFone.Requests.FormAgent;

namespace TriPos.PinPads.VeriFone
{
    public class VeriFoneHelper
    {   
        public ScreenSize[] ScreenSizes { get; set; }

        public VeriFoneHelper()
        {
            // Six entries with repeats (320x240 three times, 480x272 twice), so each position
            // carries meaning, not each distinct size.
            ScreenSizes = new ScreenSize[] {
                new ScreenSize(){ Width = 320, Height = 240},
                new ScreenSize(){ Width = 480, Height = 272},
                new ScreenSize(){ Width = 320, Height = 240},
                new ScreenSize(){ Width = 320, Height = 240},
                new ScreenSize(){ Width = 480, Height = 272},
                new ScreenSize(){ Width = 800, Height = 480}
            };
        }
    }
}
