/*
 * Reboots the pin pad, optionally waiting for it to restart. Waiting can also be done on its own
 * and reports a bool. A string status is read separately.
 */
using System;
using System.Threading.Tasks;

namespace TriPos.PinPads.Commands.Reboot
{
    public interface IPinPadReboot
    {
        Task RebootAsync(bool waitForRestart, bool unitTest, Guid requestGuid = default);

        Task<bool> WaitForRestartAsync(bool isUnitTest = false, Guid requestGuid = default);

        Task<string> GetStatusAsync();
    }
}
