/*
 * Groups the cashback choices offered on the PIN pad: a text list of preset amounts for the
 * selection buttons and an optional CashbackManualEntry block for keyed amounts.
 */
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "cashbackOptions")]
    public class CashbackOptions
    {
        [DataMember(Name = "selectionAmounts")]
        [Description("The cashback amounts to display on the PIN pad's selection buttons (i.e. 5,10,20,50).")]
        [swagger.Parameters(Max = "64")]
        public string SelectionAmounts { get; set; }

        /// <summary>
        /// Null when no manualEntry section is supplied.
        /// </summary>
        [DataMember(Name = "manualEntry")]
        [Description("Configurable settings for allowing a cashback choice through manual entry.")]
        [swagger.Parameters]
        public CashbackManualEntry ManualEntry { get; set; }
    }
}
