/*
 * Carries the return location, date, distance and distance unit of a rental and gives them value
 * equality across all seven fields.
 */
using System;

namespace TriPos.Shared.Models
{
    public class AutoRentalReturnDataDto
    {
        public string? City { get; set; }

        public string? CountryCode { get; set; }

        public DateTime? Date { get; set; }

        public string? LocationId { get; set; }

        public string? State { get; set; }

        public int Distance { get; set; }

        public AutoRentalDistanceUnitDto? DistanceUnit { get; set; }

        protected bool Equals(AutoRentalReturnDataDto other)
        {
            // Distance and DistanceUnit are compared separately, so 100 in one unit never equals
            // 100 in another; a null DistanceUnit matches only null.
            return string.Equals(City, other.City) &&
                   string.Equals(CountryCode, other.CountryCode) &&
                   Date.Equals(other.Date) &&
                   string.Equals(LocationId, other.LocationId) &&
                   string.Equals(State, other.State) &&
                   Distance == other.Distance &&
                   DistanceUnit == other.DistanceUnit;
        }

        public override bool Equals(object? obj)
        {
            // An exact GetType match is required, so a subclass instance never equals a plain
            // AutoRentalReturnDataDto even with identical fields.
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((AutoRentalReturnDataDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = City != null ? City.GetHashCode() : 0;
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (CountryCode != null ? CountryCode.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ Date.GetHashCode();
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (LocationId != null ? LocationId.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (State != null ? State.GetHashCode() : 0);
                // Distance is XORed in as its own int value; for example, a running hash of 0 with
                // Distance 250 leaves 250 before the unit is folded in.
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ Distance;
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ DistanceUnit.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Delegates to static object.Equals, so comparing against null never throws.
        /// </summary>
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
