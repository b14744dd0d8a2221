/*
 * Card data entry modes. The first seven members carry single-letter codes, and Unknown at 0 maps
 * to an empty string.
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum TransactionDataEntryModeDto
    {
        [TriPosValue("", Description = "Unknown Entry Mode")]
        Unknown = 0,

        [TriPosValue("S", Description = "Entry Mode = S Swiped")]
        Swiped = 1,

        [TriPosValue("M", Description = "Entry Mode = M Keyed")]
        Keyed = 2,

        [TriPosValue("C", Description = "Entry Mode = C Insert ICC")]
        ContactIcc = 3,

        [TriPosValue("P", Description = "Entry Mode = P Contactless ICC")]
        ContactlessIcc = 4,

        [TriPosValue("A", Description = "Entry Mode = A Contactless MSD")]
        ContactlessMsd = 5,

        [TriPosValue("F", Description = "Entry Mode = F Secure Swiped")]
        FSwipe = 6,

        /// <summary>
        /// The members without a code have explicit values and are listed out of numeric order.
        /// MagStripeFallback is 7, Ble 8, ExternalDevice 9, SAF 10, KeyedFallbackSwipe 12,
        /// InsertedContactless 13 and ContactlessChip 14. No member has the value 11.
        /// </summary>
        Ble = 8,
        ExternalDevice = 9,
        MagStripeFallback = 7,
        SAF = 10,
        ContactlessChip = 14,
        InsertedContactless = 13,
        KeyedFallbackSwipe = 12,
    }
}
