/*
 * Declares one token provider, numbered 2; an unset field is 0, which matches no named member.
 */
namespace TriPos.Api.ServiceModels
{
    public enum TransactionTokenType
    {
        OmniToken = 2
    }
}
