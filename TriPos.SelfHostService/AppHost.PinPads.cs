using Funq;
using TriPos.PinPads;
using TriPos.Shared.Utilities;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// The PIN pad factory: the lane's pinpad driver of triPOS.config picks the PIN pad (Null and the other test pads here).
    /// </summary>
    public partial class AppHost
    {
        partial void ConfigurePinPads(Container container)
        {
            if (EnvironmentUtility.IsCloud())
            {
                container.RegisterAutoWiredAs<CloudPinPadFactory, IPinPadFactory>();
            }
            else
            {
                container.RegisterAutoWiredAs<DistributedPinPadFactory, IPinPadFactory>();
            }
        }
    }
}
