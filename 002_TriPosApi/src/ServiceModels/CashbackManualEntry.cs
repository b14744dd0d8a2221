/*
 * Holds the manual-entry settings nested in CashbackOptions: a maximum cashback amount and an
 * amount increment, both whole numbers.
 */
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "manualEntry")]
    public class CashbackManualEntry
    {
        /// <summary>
        /// MaximumAmount has no initializer, so it is 0 unless a value is assigned.
        /// </summary>
        [DataMember(Name = "maximumAmount")]
        [Description("The PIN pad will only accept a cashback amount that does not exceed the provided maximum.")]
        [swagger.Parameters(Max = "10")]
        public int MaximumAmount { get; set; }

        /// <summary>
        /// Initialized to 1, the same value given as DefaultParam.
        /// </summary>
        [DataMember(Name = "amountIncrement")]
        [Description("The PIN pad will only accept a cashback amount in the provided increment (i.e. Set to 5 to only allow cashback amounts in increments of $5.00).")]
        [swagger.Parameters(Max = "10", DefaultParam = "1")]
        public int AmountIncrement { get; set; } = 1;
    }
}
