/*
 * Builds EMV configuration commands by passing the configuration event to CxpiEmvConfigFactory and
 * returning its dictionary. The method returns the dictionary directly, with no task involved.
 */
namespace TriPos.PinPads.VeriFone
{
    using System.Collections.Generic;
    using TriPos.PinPads.BeginningEvents;

    public class VeriFoneCXpiPinPadAutomaticFileUpdate
    {
        public IDictionary<string, string> LoadEmvConfigFileAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            var cxpiEmvConfigFactory = new CxpiEmvConfigFactory(configurationBeginningEventArgs);
            var commands = cxpiEmvConfigFactory.CreateEmvConfguration();
            return commands;
        }
    }
}
