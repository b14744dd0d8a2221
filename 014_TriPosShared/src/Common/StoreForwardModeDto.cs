/*
 * PerRequest is 0, so an unset value means PerRequest even though Automatic is listed first.
 */
namespace TriPos.Shared.Common
{
    public enum StoreForwardModeDto
    {
        Automatic = 1,
        PerRequest = 0,
    }
}
