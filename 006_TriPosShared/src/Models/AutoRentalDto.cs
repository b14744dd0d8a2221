/*
 * Holds auto-rental details for a transaction and gives them value equality: every scalar field is
 * compared directly and the nested adjustment, pickup and return objects are compared through
 * their own Equals overrides.
 */
namespace TriPos.Shared.Models
{
    public class AutoRentalDto : IAutoRentalDto
    {
        public int Duration { get; set; }

        public string? CustomerName { get; set; }

        public string? AgreementNumber { get; set; }

        public AutoRentalVehicleClassCodeDto? VehicleClassCode { get; set; }

        public AutoRentalNoShowIndicatorDto? NoShowIndicator { get; set; }

        public AutoRentalAdjustmentDataDto? AdjustmentData { get; set; }

        public AutoRentalPickupDataDto? PickupData { get; set; }

        public AutoRentalReturnDataDto? ReturnData { get; set; }

        public decimal DailyRentalRate { get; set; }

        public decimal WeeklyRentalRate { get; set; }

        public decimal InsuranceCharges { get; set; }

        /// <summary>
        /// Takes the interface, but Equals(object) below only reaches it after an exact type match;
        /// strings compare ordinally and case-sensitively, and the nested objects go through static
        /// object.Equals, so null on both sides counts as equal.
        /// </summary>
        protected bool Equals(IAutoRentalDto other)
        {
            return Duration == other.Duration &&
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

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            // The cast to AutoRentalDto binds to the IAutoRentalDto overload, the closer match
            // than object.
            return Equals((AutoRentalDto) obj);
        }

        public override int GetHashCode()
        {
            // Starts from Duration and folds in each field Equals checks with
            // Constants.HashPrimeMultiplier and XOR; null strings and nested objects add 0, and
            // unchecked keeps the products wrapping even if the project compiles in checked mode.
            unchecked
            {
                var hashCode = Duration;
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (CustomerName != null ? CustomerName.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (AgreementNumber != null ? AgreementNumber.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ VehicleClassCode.GetHashCode();
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ NoShowIndicator.GetHashCode();
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (AdjustmentData != null ? AdjustmentData.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (PickupData != null ? PickupData.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (ReturnData != null ? ReturnData.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ DailyRentalRate.GetHashCode();
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ WeeklyRentalRate.GetHashCode();
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ InsuranceCharges.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Both operators delegate to static object.Equals, so null operands are settled before the
        /// virtual Equals runs.
        /// </summary>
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
