/*
 * Gives auto-rental adjustment data value equality, so two separately built instances with the
 * same amount, code and extra-charge entries compare equal and hash alike. The equality operators
 * go through the object overload, which checks type and then calls the typed comparison.
 */
using System.Linq;

namespace TriPos.Shared.Models
{
    public class AutoRentalAdjustmentDataDto
    {
        public decimal AuditAdjustmentAmount { get; set; }
        public AutoRentalAuditAdjustmentCodeDto? AuditAdjustmentCode { get; set; }
        public AutoRentalExtraChargesDetailDto[] ExtraChargesDetail { get; set; }

        /// <summary>
        /// Arrays match when both hold the same reference (including both null) or when both are
        /// non-null with equal elements in the same order. A null array never equals an empty one.
        /// </summary>
        protected bool Equals(AutoRentalAdjustmentDataDto other)
        {
            return
                AuditAdjustmentAmount == other.AuditAdjustmentAmount &&
                AuditAdjustmentCode == other.AuditAdjustmentCode &&
                (ExtraChargesDetail == other.ExtraChargesDetail ||
                 (ExtraChargesDetail != null && other.ExtraChargesDetail != null &&
                  ExtraChargesDetail.SequenceEqual(other.ExtraChargesDetail)));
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

            // The exact runtime-type check means a subclass instance never equals a base instance,
            // even with identical values.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AutoRentalAdjustmentDataDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = AuditAdjustmentAmount.GetHashCode();
                hashCode = (hashCode * 397) ^ AuditAdjustmentCode.GetHashCode();
                // Chains element hashes in order, for example two elements hashing a and b give
                // (17*31+a)*31+b. An empty array yields 17 and a null one 0, which matches Equals
                // treating them as different.
                hashCode = (hashCode * 397) ^ (ExtraChargesDetail?.Aggregate(17, (h, d) => h * 31 + d.GetHashCode()) ?? 0);
                return hashCode;
            }
        }

        /// <summary>
        /// The two-argument Equals here is the static object method, which settles null and
        /// same-reference cases before reaching the override.
        /// </summary>
        public static bool operator ==(AutoRentalAdjustmentDataDto left, AutoRentalAdjustmentDataDto right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AutoRentalAdjustmentDataDto left, AutoRentalAdjustmentDataDto right)
        {
            return !Equals(left, right);
        }
    }
}
