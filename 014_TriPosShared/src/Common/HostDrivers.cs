/*
 * Host driver choices; Null is 0, so an unset value selects Null.
 */
namespace TriPos.Shared.Common
{
    public enum HostDrivers
    {
        Null,
        Express
    }
}
