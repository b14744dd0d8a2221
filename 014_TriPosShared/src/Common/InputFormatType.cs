/*
 * Format choices for input prompts; None is 0, the default, and values follow declaration order.
 */
namespace TriPos.Shared.Common
{
    public enum InputFormatType
    {
        None,
        AmountWithComma,
        AmountWithDollarComma,
        AmountWithDollarCommaDecimal,
        PhoneWithAreaCodeSeparatorAndDashes,
        AllowLeadingZero,
        NumericOnly,
    }
}
