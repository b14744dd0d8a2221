/*
 * Bit flags that combine by OR; for example, Signature | NoCvmRequired gives 0x28.
 */
using System;

namespace TriPos.PinPads.Common
{
    [Flags]
    public enum CvmCapabilitities
    {
        PlainTextPinForIccVerification = 0x80,

        EncipheredPinForOnlineVerification = 0x40,

        Signature = 0x20,
        EncipheredPinForOfflineVerification = 0x10,

        NoCvmRequired = 0x08
    }
}
