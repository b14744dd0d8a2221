/*
 * Carries where and when a rental pickup happened and compares instances by value across all five
 * fields.
 */
using System;

namespace TriPos.Shared.Models
{
    public class AutoRentalPickupDataDto
    {
        public string? City { get; set; }

        public string? CountryCode { get; set; }

        public DateTime? Date { get; set; }

        public string? Location { get; set; }

        public string? State { get; set; }

        protected bool Equals(AutoRentalPickupDataDto other)
        {
            // Strings compare ordinally and case-sensitively, so 'Boston' and 'boston' differ;
            // Date uses Nullable<DateTime>.Equals, where two nulls match and two DateTimes match
            // on ticks regardless of Kind.
            return string.Equals(City, other.City) &&
                   string.Equals(CountryCode, other.CountryCode) &&
                   Date.Equals(other.Date) &&
                   string.Equals(Location, other.Location) &&
                   string.Equals(State, other.State);
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((AutoRentalPickupDataDto) obj);
        }

        public override int GetHashCode()
        {
            // Combines the same five fields Equals checks, so equal instances hash alike; null
            // strings and a null Date each contribute 0.
            unchecked
            {
                var hashCode = City != null ? City.GetHashCode() : 0;
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (CountryCode != null ? CountryCode.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ Date.GetHashCode();
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (Location != null ? Location.GetHashCode() : 0);
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (State != null ? State.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Static object.Equals handles null operands, then calls the overridden Equals.
        /// </summary>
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
