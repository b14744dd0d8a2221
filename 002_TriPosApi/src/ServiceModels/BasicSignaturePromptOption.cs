/*
 * Signature prompt choices; None is -1, so the default value 0 is Always.
 */
namespace TriPos.Api.ServiceModels
{
    public enum BasicSignaturePromptOption
    {
        None = -1,
        Always = 0,
        Never = 1,
    }
}
