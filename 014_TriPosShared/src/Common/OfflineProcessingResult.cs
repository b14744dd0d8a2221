/*
 * Results of offline processing; None is 0 and the default value.
 */
namespace TriPos.Shared.Common
{
    public enum OfflineProcessingResult
    {
        None,
        ContinueOnline,
        ApprovedOffline,
        DeclinedOffline,
        Error
    }
}
