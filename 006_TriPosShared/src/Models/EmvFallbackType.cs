/*
 * EMV fallback kinds, numbered 0 upward in declaration order, with None as 0, the default value.
 */
namespace TriPos.Shared.Models
{
    public enum EmvFallbackType
    {
        None,
        TechnicalFallback,
        NonTechnicalFallback,

        Attended,
        Business,
        Disabled,
        Empty,
        EmvFallbackSwiped,
        Failure,
        Unattended,
    }
}
