/*
 * Kinds of value a prompt asks for; Tip is 0 and so the default.
 */
namespace TriPos.Shared.Common
{
    public enum InputPromptType
    {
        Tip,
        Cashback,
        Amount,
        Zip,
        Phone,
        EasyPayCode,
        Data,
        ServerId,
        CheckNumber,
        TableNumber,
        IDNumber
    }
}
