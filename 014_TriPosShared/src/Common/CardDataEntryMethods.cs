/*
 * A flags enumeration of single bits, so entry methods combine. For example, Swiped | ContactIcc
 * is 0x0005, and None is 0.
 */
using System;
namespace TriPos.Shared.Common
{

    [Flags]
    public enum CardDataEntryMethods
    {
        None = 0x0000,
        Swiped = 0x0001,
        Keyed = 0x0002,
        ContactIcc = 0x0004,
        ContactlessIcc = 0x0008,
        ContactlessMsd = 0x0010
    }
}
