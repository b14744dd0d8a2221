/*
 * Lists the actions a beginning event can carry. Each event args constructor in this namespace
 * takes one of these values and passes it on to its base class.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public enum BeginningEventAction
    {
        Skip,
        Continue,
        Cancel,

        // Further actions the callers name.
        Add,
        Begin,
        CacheKey,
        CaptureIfRequired,
        CardEntry,
        DefaultEmvResponse,
        DeviceRequired,
        Execute,
        FilePut,
        GetAction,
        GetPinBeginningEvent,
        Ignore,
        LeaveTip,
        Process,
        Requested,
        Scan,
        Show,
        Start,
        StartProcessWithStagedBeginning
    }
}
