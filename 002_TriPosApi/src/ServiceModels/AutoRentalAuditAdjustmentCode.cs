/*
 * Numbered codes for an auto rental audit adjustment; zero means no adjustments.
 */
namespace TriPos.Api.ServiceModels
{
    public enum AutoRentalAuditAdjustmentCode
    {
        NoAdjustments = 0,
        MultipleAdjustments = 1,
        OneAdjustmentCardmemberNotified = 2,
        OneAdjustmentCardmemberNotNotified = 3
    }
}
