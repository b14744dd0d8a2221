/*
 * Names device features, used as the keys of IConfigData.Capabilities.
 */
namespace TriPos.PinPads.PaymentDevices
{
    public enum DeviceCapabilities
    {
        CanDoDataEntry,
        CanDisplay,
        CanDoChoice,
        CanDoContactless,
        CanDoEMV
    }
}
