/*
 * Auto rental details for a transaction: duration, customer, agreement, rates and charges, plus
 * pickup, return and adjustment data. The vehicle class and no-show indicator are nullable, so
 * either can be left unset.
 */
namespace TriPos.Shared.Models
{
    public interface IAutoRentalDto
    {
        int Duration { get; set; }

        string CustomerName { get; set; }

        string AgreementNumber { get; set; }

        AutoRentalVehicleClassCodeDto? VehicleClassCode { get; set; }

        AutoRentalNoShowIndicatorDto? NoShowIndicator { get; set; }

        AutoRentalAdjustmentDataDto AdjustmentData { get; set; }

        AutoRentalPickupDataDto PickupData { get; set; }

        AutoRentalReturnDataDto ReturnData { get; set; }

        decimal DailyRentalRate { get; set; }

        decimal WeeklyRentalRate { get; set; }

        decimal InsuranceCharges { get; set; }
    }
}
