/*
 * Stores auto-rental pickup location and date with field-by-field value equality and a matching
 * hash. The equality operators route through Equals(object), which requires the same runtime type.
 */
using System;

namespace TriPos.Shared.Models
{
    public class AutoRentalPickupDataDto
    {
        public string City { get; set; }
        public string CountryCode { get; set; }
        public DateTime? Date { get; set; }
        public string Location { get; set; }
        public string State { get; set; }

        /// <summary>
        /// String fields compare ordinally, with two nulls equal. Date compares as a nullable, so
        /// null matches only null. Two set dates compare by ticks alone, so the same clock time
        /// with different DateTime kinds still counts as equal.
        /// </summary>
        protected bool Equals(AutoRentalPickupDataDto other)
        {
            return
                string.Equals(City, other.City) &&
                string.Equals(CountryCode, other.CountryCode) &&
                Date.Equals(other.Date) &&
                string.Equals(Location, other.Location) &&
                string.Equals(State, other.State);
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

            return Equals((AutoRentalPickupDataDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null string adds 0. The 397 multiplier and XOR mix the fields in a fixed order
                // inside unchecked, so overflow wraps rather than throws.
                var hashCode = City?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (CountryCode?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ Date.GetHashCode();
                hashCode = (hashCode * 397) ^ (Location?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (State?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public static bool operator ==(AutoRentalPickupDataDto left, AutoRentalPickupDataDto right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AutoRentalPickupDataDto left, AutoRentalPickupDataDto right)
        {
            return !Equals(left, right);
        }
    }
}
