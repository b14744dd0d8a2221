/*
 * Supplies the idle screen settings through a single synchronous call.
 */
namespace TriPos.PinPads.Commands.Idle
{
    public interface IIdleSettingsProvider
    {
        PinPadIdleSettings GetPinPadIdleSettings();
    }
}
