namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Contains a set of data associated with the Travel Agreement data adjustment.
    /// </summary>
    public class AutoRentalAdjustmentData
    {
        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        [DataMember(Name = "amount", IsRequired = false)]
        [Description("Adjustment amount.")]
        [Parameters(DefaultParam = "0.00", Max = "10")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        [DataMember(Name = "code", IsRequired = false)]
        [Description("Indicates if adjustment for mileage, fuel, vehicle damage, etc. was made to a rental agreement.")]
        [ApiAllowableValues(nameof(AutoRentalAuditAdjustmentCode), typeof(AutoRentalAuditAdjustmentCode))]
        [Parameters(DefaultParam = "", Max = "40")]
        public AutoRentalAuditAdjustmentCode? Code { get; set; }

        /// <summary>
        /// Gets or sets the extra charges detail.
        /// </summary>
        [DataMember(Name = "extraChargesDetail", IsRequired = false)]
        [Description("Pass in up to 6 values that describe the extra charges. For an empty or invalid value, this parameter defaults to NoExtraCharge.")]
        [ApiAllowableValues(nameof(AutoRentalExtraChargesDetail), typeof(AutoRentalExtraChargesDetail))]
        [Parameters(DefaultParam = "NoExtraCharge", Max = "100")]
        public AutoRentalExtraChargesDetail[] ExtraChargesDetail { get; set; }
    }
}
