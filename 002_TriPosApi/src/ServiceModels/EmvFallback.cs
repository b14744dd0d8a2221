/*
 * Two fallback policies; NeverAllow is value 0, so it is the default.
 */
namespace TriPos.Api.ServiceModels
{
    public enum EmvFallback
    {
        NeverAllow,
        AllowAfterChipError
    }
}
