/*
 * EBT card types, numbered implicitly from FoodStamp at 0 to Undefined at 6; IQuickChipData keeps
 * it nullable.
 */
using JsonConverter = Newtonsoft.Json.JsonConverterAttribute;
using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Types of EBT Card.
    /// </summary>
    public enum EbtTypeSelection
    {
        FoodStamp,
        CashBenefit,

        Benefit,
        Cash,
        Cashback,
        FullCashBenefits,
        Undefined,
    }
}
