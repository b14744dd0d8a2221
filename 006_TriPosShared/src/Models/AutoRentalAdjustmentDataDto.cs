/*
 * Gives an auto-rental audit adjustment (amount, optional code, optional extra-charge details)
 * value equality, so two separately built instances with the same contents compare and hash alike.
 */
using System.Collections.Generic;
using System.Linq;

namespace TriPos.Shared.Models
{
    public class AutoRentalAdjustmentDataDto
    {
        public decimal AuditAdjustmentAmount { get; set; }

        public AutoRentalAuditAdjustmentCodeDto? AuditAdjustmentCode { get; set; }
        public AutoRentalExtraChargesDetailDto[]? ExtraChargesDetail { get; set; }

        protected bool Equals(AutoRentalAdjustmentDataDto other)
        {
            // Arrays match when they are the same reference, which covers both null, or both
            // non-null with equal elements in order via SequenceEqual; one null and one empty
            // array are unequal.
            return AuditAdjustmentAmount == other.AuditAdjustmentAmount &&
                   AuditAdjustmentCode == other.AuditAdjustmentCode &&
                   (ReferenceEquals(ExtraChargesDetail, other.ExtraChargesDetail) ||
                    ExtraChargesDetail != null && other.ExtraChargesDetail != null &&
                    ExtraChargesDetail.SequenceEqual(other.ExtraChargesDetail));
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((AutoRentalAdjustmentDataDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = AuditAdjustmentAmount.GetHashCode();
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ AuditAdjustmentCode.GetHashCode();
                // Folds the array from seed 17 as h*31 plus each element hash, so element order
                // matters; a null array adds 0 and a null element hashes to 0.
                hashCode = (hashCode * Constants.HashPrimeMultiplier) ^ (ExtraChargesDetail != null
                    ? ExtraChargesDetail.Aggregate(17, (h, e) => unchecked(h * 31 + EqualityComparer<AutoRentalExtraChargesDetailDto>.Default.GetHashCode(e)))
                    : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Uses static object.Equals, so two nulls are equal, one null is unequal, and otherwise
        /// the virtual Equals(object) decides.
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
