/*
 * Configures EMV on the pin pad for a request Guid through a settable Display. It exposes a
 * settable RebootDevice flag. The contract argument is optional and defaults to null. A separate
 * call sets optional flags and reports a bool.
 */
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Display;
using TriPos.Shared;

namespace TriPos.PinPads.Configuration
{
    public interface IPinPadEmvConfig
    {
        IPinPadDisplay Display { get; set; }

        bool RebootDevice { get; set; }

        Task ConfigEmvAsync(ConfigurationEvent configurationBeginningEventArgs, System.Guid requestGuid, IPinPadEmvContract pinPadEmvContract = null);

        Task<bool> ConfigureEmvOptionalFlagsAsync(ConfigurationEvent configurationBeginningEventArgs, System.Guid requestGuid);
    }
}
