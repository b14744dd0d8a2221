/*
 * Charge types, extra-charge details and special program codes for lodging. Each enum starts at 0,
 * so Default or NotUsed is what an unset field holds.
 */
using TriPos.Api.Common;

namespace TriPos.Api.ServiceModels
{
    public enum LodgingChargeType
    {
        Default,
        Restaurant,
        GiftShop
    }

    public enum LodgingExtraChargesDetail
    {
        NotUsed,
        Reserved,
        Restaurant,
        GiftShop,
        MiniBar,
        Telephone,
        Other,
        Laundry
    }

    public enum LodgingSpecialProgramCode
    {
        Default,
        Sale,
        NoShow,
        AdvanceDeposit
    }
}
