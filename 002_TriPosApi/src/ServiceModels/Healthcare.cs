/*
 * Holds optional healthcare amounts, a Total plus four category amounts. IsValid runs three checks
 * and fails if any of them fails. All amounts are nullable, and null compares as false in C#
 * lifted comparisons, so an omitted field never trips a less-than or greater-than test.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "healthcare")]
    public class Healthcare
    {
        [DataMember(Name = "total", IsRequired = false)]
        [Description("The total amount of healthcare-qualified goods. If any healthcare values are included, this value is required to be present.")]
        [Parameters(DefaultParam = "", Max = "12")]
        public decimal? Total { get; set; }

        [DataMember(Name = "clinic", IsRequired = false)]
        [Description("The total amount of healthcare-qualified goods that fall into the category of 'clinic'.")]
        [Parameters(DefaultParam = "", Max = "12")]
        public decimal? Clinic { get; set; }

        [DataMember(Name = "dental", IsRequired = false)]
        [Description("The total amount of healthcare-qualified goods that fall into the category of 'dental'.")]
        [Parameters(DefaultParam = "", Max = "12")]
        public decimal? Dental { get; set; }

        [DataMember(Name = "prescription", IsRequired = false)]
        [Description("The total amount of healthcare-qualified goods that fall into the category of 'prescription'.")]
        [Parameters(DefaultParam = "", Max = "12")]
        public decimal? Prescription { get; set; }

        [DataMember(Name = "vision", IsRequired = false)]
        [Description("The total amount of healthcare-qualified goods that fall into the category of 'vision'.")]
        [Parameters(DefaultParam = "", Max = "12")]
        public decimal? Vision { get; set; }

        /// <summary>
        /// All three checks always run, with no early return, and any one failing makes the result
        /// false. For example, Total 10, Clinic 4 and Dental 7 fails only the sum check, because 11
        /// &gt; 10.
        /// </summary>
        public bool IsValid()
        {
            bool isValid = true;

            if (HealthcareFieldsExceedLimit())
            {
                isValid = false;
            }

            if (!AllHealthcareFieldsPositive())
            {
                isValid = false;
            }
            if (HealthCareFieldsSumExceedTotal())
            {
                isValid = false;
            }

            return isValid;
        }

        public bool HealthcareFieldsExceedLimit()
        {
            bool exceedsLimit = false;
            // True only when all five amounts are present and above zero. Total 50 with each
            // category at 10 returns true, so IsValid returns false, while leaving Vision null
            // returns false here.
            if (Clinic > 0 && Dental > 0 && Prescription > 0 && Total > 0 && Vision > 0)
            {
                exceedsLimit = true;
            }

            return exceedsLimit;
        }

        public bool AllHealthcareFieldsPositive()
        {
            bool isPositive = true;
            // A null field passes because null < 0 is false; only a supplied negative amount makes
            // this return false.
            if (Clinic < 0 || Dental < 0 || Prescription < 0 || Total < 0 || Vision < 0)
            {
                isPositive = false;
            }

            return isPositive;
        }
        public bool HasValue()
        {
            // Reports whether any amount was supplied at all, including an explicit 0.
            return Total != null || Clinic != null || Dental != null || Prescription != null || Vision != null;
        }

        public bool HealthCareFieldsSumExceedTotal()
        {
            bool exceedsLimit = false;
            // Missing categories count as 0. For example, Dental 5 and Vision 3 with the others
            // null gives a sum of 8.
            decimal healthcareSum = 0 + Dental.GetValueOrDefault() + Clinic.GetValueOrDefault() + Prescription.GetValueOrDefault() + Vision.GetValueOrDefault();
            // Without a Total this never reports an excess. With Total 8 and a sum of 8 it returns
            // false; the sum must be strictly greater than the Total.
            if (Total != null && Total < healthcareSum)
            {
                exceedsLimit = true;
            }

            return exceedsLimit;
        }
    }
}
