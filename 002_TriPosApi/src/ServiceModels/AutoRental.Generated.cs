/*
 * Defines the auto rental request model, whose data-member names set the wire field names, and
 * turns it into the shared auto rental DTO. ToDto first lets the base class build the DTO with the
 * basic fields, then copies the scalar fields, casts each nullable enum to its matching DTO enum,
 * and builds the nested adjustment, return and pickup DTOs. The constructor creates all three
 * nested objects, but ToDto still checks each for null, since a caller can set them to null.
 * Return and pickup dates arrive as strings and become null in the DTO when they do not match the
 * exact parse format.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    public class AutoRental : AutoRentalBasic
    {
        [DataMember(Name = "customerName", IsRequired = false)]
        [Description(@"Customer Name.")]
        [Parameters(Max = "100", DefaultParam = "")]
        public string CustomerName { get; set; }
        [DataMember(Name = "agreementNumber", IsRequired = false)]
        [Description(@"Agreement number.")]
        [Parameters(Max = "14", DefaultParam = "")]
        public string AgreementNumber { get; set; }
        /// <summary>
        /// Nullable so an omitted value stays null, and ToDto passes that null on instead of a
        /// default enum member.
        /// </summary>
        [DataMember(Name = "vehicleClassCode", IsRequired = false)]
        [Description(@"Classification of rental vehicle")]
        [ApiAllowableValues("AutoRentalVehicleClassCode", typeof(AutoRentalVehicleClassCode))]
        [Parameters(Max = "32", DefaultParam = "")]
        public AutoRentalVehicleClassCode? VehicleClassCode { get; set; }
        [DataMember(Name = "noShowIndicator", IsRequired = false)]
        [Description(@"No show indicator. Indicates whether rental vehicle was reserved, but not actually rented.")]
        [ApiAllowableValues("AutoRentalNoShowIndicator", typeof(AutoRentalNoShowIndicator))]
        [Parameters(Max = "32", DefaultParam = "")]
        public AutoRentalNoShowIndicator? NoShowIndicator { get; set; }
        /// <summary>
        /// Daily Rental Rate
        /// </summary>
        [DataMember(Name = "dailyRentalRate")]
        [Description(@"Rate charged per day Visa/MC – Daily rate required for Corp T&E rate III.")]
        [Parameters(Max = "10", DefaultParam = "0")]
        public decimal DailyRentalRate { get; set; }
        /// <summary>
        /// Weekly Rental Rate
        /// </summary>
        [DataMember(Name = "weeklyRentalRate")]
        [Description(@"Rate charged per week Visa/MC – Weekly rate required for Corp T&E rate III.")]
        [Parameters(Max = "10", DefaultParam = "0")]
        public decimal WeeklyRentalRate { get; set; }
        /// <summary>
        /// Insurance charges
        /// </summary>
        [DataMember(Name = "insuranceCharges")]
        [Description(@"If insurance is charged, the insurance amount should be provided.")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal InsuranceCharges { get; set; }
        /// <summary>
        /// The three nested objects have no length limit, so their Parameters attributes leave Max
        /// empty.
        /// </summary>
        [DataMember(Name = "adjustmentData")]
        [Description(@"Data related to any auto rental adjustments.")]
        [Parameters(Max = "", DefaultParam = "")]
        public AutoRentalAdjustmentData AdjustmentData { get; set; }
        [DataMember(Name = "pickupData")]
        [Description(@"Data related to autorental pickup.")]
        [Parameters(Max = "", DefaultParam = "")]
        public AutoRentalPickupData PickupData { get; set; }
        [DataMember(Name = "returnData")]
        [Description(@"Data related to autorental return.")]
        [Parameters(Max = "", DefaultParam = "")]
        public AutoRentalReturnData ReturnData { get; set; }
        /// <summary>
        /// Creating the nested objects here means a request that omits them still yields
        /// adjustment, return and pickup DTOs with empty fields rather than null ones.
        /// </summary>
        public AutoRental ()
        {
            this.AdjustmentData = new AutoRentalAdjustmentData();
            this.PickupData = new AutoRentalPickupData();
            this.ReturnData = new AutoRentalReturnData();
        }
        public override TriPos.Shared.Models.IAutoRentalDto ToDto()
        {
            // Out targets for TryParseExact; their MinValue start is never returned, because a
            // failed parse chooses null instead.
            DateTime pickupDate = DateTime.MinValue;
            DateTime returnDate = DateTime.MinValue;
            // The base class fills the shared fields first, and the rest of this method adds to
            // that same DTO object.
            var autoRentalDto = base.ToDto();
            autoRentalDto.CustomerName = this.CustomerName;
            autoRentalDto.AgreementNumber = this.AgreementNumber;
            // Enum-to-enum casts map by underlying numeric value, so each API member lands on the
            // DTO member with the same number, not the same name.
            autoRentalDto.VehicleClassCode = this.VehicleClassCode == null ? null : (Shared.Models.AutoRentalVehicleClassCodeDto?)this.VehicleClassCode;
            autoRentalDto.NoShowIndicator = this.NoShowIndicator == null ? null : (Shared.Models.AutoRentalNoShowIndicatorDto?)this.NoShowIndicator;
            // The rates and charges are non-nullable decimals, so an omitted value reaches the DTO
            // as 0.
            autoRentalDto.DailyRentalRate = this.DailyRentalRate;
            autoRentalDto.WeeklyRentalRate = this.WeeklyRentalRate;
            autoRentalDto.InsuranceCharges = this.InsuranceCharges;
            // The extra charges array is converted with Array.ConvertAll, which throws on a null
            // array, so a null array is passed on as null instead.
            autoRentalDto.AdjustmentData = this.AdjustmentData == null ? null : new Shared.Models.AutoRentalAdjustmentDataDto() {
                AuditAdjustmentAmount = this.AdjustmentData.Amount,
                AuditAdjustmentCode = this.AdjustmentData.Code == null ? null : (Shared.Models.AutoRentalAuditAdjustmentCodeDto?)this.AdjustmentData.Code,
                ExtraChargesDetail = this.AdjustmentData.ExtraChargesDetail == null ? null : Array.ConvertAll(this.AdjustmentData.ExtraChargesDetail, value => (Shared.Models.AutoRentalExtraChargesDetailDto)value),
            };
            // The date must match "yyyy-MM-ddTHH:mm:ss" exactly; a null, empty or differently
            // shaped string, such as one with fractional seconds or an offset, gives a null Date
            // instead of an exception.
            autoRentalDto.ReturnData = this.ReturnData == null ? null : new Shared.Models.AutoRentalReturnDataDto() {
                City = this.ReturnData.City,
                CountryCode = this.ReturnData.CountryCode,
                Date = DateTime.TryParseExact(this.ReturnData.Date, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out returnDate) ? returnDate : (DateTime?)null,
                LocationId = this.ReturnData.LocationId,
                State = this.ReturnData.State,
                Distance = this.ReturnData.Distance,
                DistanceUnit = this.ReturnData.DistanceUnit == null ? null : (Shared.Models.AutoRentalDistanceUnitDto?)this.ReturnData.DistanceUnit,
            };
            // Pickup data carries Location rather than LocationId, and has no distance fields,
            // unlike the return data above.
            autoRentalDto.PickupData = this.PickupData == null ? null : new Shared.Models.AutoRentalPickupDataDto() {
                City = this.PickupData.City,
                CountryCode = this.PickupData.CountryCode,
                Date = DateTime.TryParseExact(this.PickupData.Date, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out pickupDate) ? pickupDate : (DateTime?)null,
                Location = this.PickupData.Location,
                State = this.PickupData.State,
            };
            // The returned object is the one created by base.ToDto, now holding every field set
            // above.
            return autoRentalDto;
        }
    }
}
