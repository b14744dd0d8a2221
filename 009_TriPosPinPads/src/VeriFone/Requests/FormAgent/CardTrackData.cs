/*
 * Flags for selecting card tracks. The values are powers of two so tracks combine; for example,
 * Track1 | Track2 is 3.
 */
using System;

namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    [Flags]
    public enum CardTrackData
    {
        Track1 = 1,
        Track2 = 2,
        Track3 = 4
    }
}
