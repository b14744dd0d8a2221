/*
 * Kinds of auto rental extra charge. Contract serializers see the name AutoExtraChargesDetail, and
 * each EnumMember value fixes the serialized text, so renaming a member doesn't change that text.
 */
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "AutoExtraChargesDetail")]
    public enum AutoRentalExtraChargesDetail
    {
        [EnumMember(Value = "NoExtraCharge")]
        NoExtraCharge = 0,
        [EnumMember(Value = "Gasoline")]
        Gasoline = 1,
        [EnumMember(Value = "ExtraMileage")]
        ExtraMileage = 2,
        [EnumMember(Value = "LateReturn")]
        LateReturn = 3,
        [EnumMember(Value = "OneWayServiceFee")]
        OneWayServiceFee = 4,
        [EnumMember(Value = "ParkingOrMovingViolation")]
        ParkingOrMovingViolation = 5
    }
}
