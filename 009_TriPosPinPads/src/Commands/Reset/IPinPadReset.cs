/*
 * Resets the pin pad with an optional idle screen config; showIdle defaults to true.
 */
using System;
using System.Threading.Tasks;
using TriPos.Shared.Configuration;

namespace TriPos.PinPads.Commands.Reset
{
    public interface IPinPadReset
    {
        Task ResetAsync(Guid requestGuid, PinPadIdleScreenConfig idleScreenConfig = null, bool showIdle = true);
    }
}
