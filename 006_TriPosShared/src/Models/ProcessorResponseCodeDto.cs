namespace TriPos.Shared.Models
{
    /// <summary>
    /// The processor's reading of a response; converted by name from the host response code and
    /// to the API's ProcessorResponseCode.
    /// </summary>
    public enum ProcessorResponseCodeDto
    {
        Unknown,
        Approved,
        PartialApproval,
        Decline,
        ExpiredCard,
        Duplicate,
        PickUpCard,
        ReferralCallIssuer,
        InvalidData,
        ApprovedExceptCashback,
        NotAllowed,
        NULL,
        True
    }
}
