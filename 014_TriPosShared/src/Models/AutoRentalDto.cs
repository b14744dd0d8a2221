/*
 * Holds auto-rental transaction details with value semantics: scalars, strings and nullable codes
 * are compared directly. The nested adjustment, pickup and return objects are compared and hashed
 * through their own overrides. The hash mixes every field that Equals compares, so equal instances
 * always produce equal hashes.
 */
namespace TriPos.Shared.Models
{
    public class AutoRentalDto : IAutoRentalDto
    {
        public int Duration { get; set; }
        public string CustomerName { get; set; }
        public string AgreementNumber { get; set; }
        public AutoRentalVehicleClassCodeDto? VehicleClassCode { get; set; }
        public AutoRentalNoShowIndicatorDto? NoShowIndicator { get; set; }
        public AutoRentalAdjustmentDataDto AdjustmentData { get; set; }
        public AutoRentalPickupDataDto PickupData { get; set; }
        public AutoRentalReturnDataDto ReturnData { get; set; }
        public decimal DailyRentalRate { get; set; }
        public decimal WeeklyRentalRate { get; set; }
        public decimal InsuranceCharges { get; set; }

        /// <summary>
        /// Takes the interface type, but Equals(object) only calls it after confirming the other
        /// object has the same runtime type. Strings compare ordinally and case-sensitively, and
        /// two nulls are equal. The nullable codes use lifted equality, so null matches only null.
        /// The nested-object calls resolve to static object.Equals, which handles nulls and then
        /// dispatches to each DTO's override.
        /// </summary>
        protected bool Equals(IAutoRentalDto other)
        {
            return
                Duration == other.Duration &&
                string.Equals(CustomerName, other.CustomerName) &&
                string.Equals(AgreementNumber, other.AgreementNumber) &&
                VehicleClassCode == other.VehicleClassCode &&
                NoShowIndicator == other.NoShowIndicator &&
                Equals(AdjustmentData, other.AdjustmentData) &&
                Equals(PickupData, other.PickupData) &&
                Equals(ReturnData, other.ReturnData) &&
                DailyRentalRate == other.DailyRentalRate &&
                WeeklyRentalRate == other.WeeklyRentalRate &&
                InsuranceCharges == other.InsuranceCharges;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((IAutoRentalDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs in the next field. The unchecked block lets
                // it wrap on overflow instead of throwing. For example, Duration 3 with a null
                // CustomerName gives 3*397 ^ 0 = 1191 after the second step. A nullable code that
                // has no value contributes 0.
                var hashCode = Duration;
                hashCode = (hashCode * 397) ^ (CustomerName?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (AgreementNumber?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ VehicleClassCode.GetHashCode();
                hashCode = (hashCode * 397) ^ NoShowIndicator.GetHashCode();
                hashCode = (hashCode * 397) ^ (AdjustmentData?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (PickupData?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (ReturnData?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ DailyRentalRate.GetHashCode();
                hashCode = (hashCode * 397) ^ WeeklyRentalRate.GetHashCode();
                hashCode = (hashCode * 397) ^ InsuranceCharges.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(AutoRentalDto left, AutoRentalDto right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AutoRentalDto left, AutoRentalDto right)
        {
            return !Equals(left, right);
        }
    }
}
