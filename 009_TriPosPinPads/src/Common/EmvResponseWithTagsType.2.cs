/*
 * Names the three kinds of EMV response that carry tags.
 */
namespace TriPos.PinPads.Common
{
    public enum EmvResponseWithTagsType
    {
        Track2EquivalentData,
        AuthorizationRequest,
        AuthorizationConfirmation
    }
}
