/*
 * Flag values combine bitwise; for example, OfflinePin | Signature equals 5. None is 0.
 */
using System;
namespace TriPos.Shared.Common
{

    [Flags]
    public enum CvmPerformed
    {
        None = 0x0000,
        OfflinePin = 0x0001,
        OnlinePin = 0x0002,
        Signature = 0x0004
    }
}
