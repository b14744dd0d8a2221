/*
 * Stores auto-rental return location, date and distance with value equality. It compares and
 * hashes the same seven fields, so equal instances hash alike, and the operators delegate to
 * Equals(object).
 */
using System;

namespace TriPos.Shared.Models
{
    public class AutoRentalReturnDataDto
    {
        public string City { get; set; }
        public string CountryCode { get; set; }
        public DateTime? Date { get; set; }
        public string LocationId { get; set; }
        public string State { get; set; }
        public int Distance { get; set; }
        public AutoRentalDistanceUnitDto? DistanceUnit { get; set; }

        /// <summary>
        /// Same string and nullable-date rules as the pickup data apply here. Distance compares as
        /// a plain integer, and DistanceUnit uses lifted nullable equality, so an unset unit equals
        /// only another unset unit.
        /// </summary>
        protected bool Equals(AutoRentalReturnDataDto other)
        {
            return
                string.Equals(City, other.City) &&
                string.Equals(CountryCode, other.CountryCode) &&
                Date.Equals(other.Date) &&
                string.Equals(LocationId, other.LocationId) &&
                string.Equals(State, other.State) &&
                Distance == other.Distance &&
                DistanceUnit == other.DistanceUnit;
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

            return Equals((AutoRentalReturnDataDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = City?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (CountryCode?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ Date.GetHashCode();
                hashCode = (hashCode * 397) ^ (LocationId?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (State?.GetHashCode() ?? 0);
                // Distance is XORed in directly as its own value. For example, a prior hash of 0
                // with Distance 120 gives 120.
                hashCode = (hashCode * 397) ^ Distance;
                hashCode = (hashCode * 397) ^ DistanceUnit.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(AutoRentalReturnDataDto left, AutoRentalReturnDataDto right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AutoRentalReturnDataDto left, AutoRentalReturnDataDto right)
        {
            return !Equals(left, right);
        }
    }
}
