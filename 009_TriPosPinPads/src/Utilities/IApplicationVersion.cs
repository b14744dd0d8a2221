/*
 * Lets one application version be compared against another through CompareVersion.
 */
namespace TriPos.PinPads.Utilities
{
    public interface IApplicationVersion
    {
        int CompareVersion(IApplicationVersion value);
    }
}
