/*
 * Host reachability states; Online is 0 and the default value.
 */
namespace TriPos.Shared.Common
{
    public enum HostStatus
    {
        Online = 0,
        HostUnreachable, // = 1
        Offline, // = 2
    }
}
