namespace TriPos.Shared.Models
{
    /// <summary>
    /// None is 0 and is what an unset value reads as.
    /// </summary>
    public enum EmvFallbackType
    {
        None,
        TechnicalFallback,
        NonTechnicalFallback,

        // Further names the callers use.
        Attended,
        Business,
        Disabled,
        Empty,
        EmvFallbackSwiped,
        Failure,
        NonTechnical,
        Technical,
        Unattended,
    }
}
