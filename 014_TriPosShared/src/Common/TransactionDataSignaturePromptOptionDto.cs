/*
 * None is -1, so an unset value of 0 means Always, not None.
 */
namespace TriPos.Shared.Common
{
    public enum TransactionDataSignaturePromptOptionDto
    {
        None = -1,
        Always = 0,
        Never = 1,
        UseThreshold = 2,
    }
}
