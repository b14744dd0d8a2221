/*
 * Puts the pin pad into idle with an optional message, which defaults to null. The second overload
 * adds a CancellationToken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TriPos.PinPads.Commands
{
    public interface IPinPadIdle
    {
        Task GoIdleAsync(Guid requestGuid, string idleMessage = null);

        Task GoIdleAsync(Guid requestGuid, CancellationToken cancellationToken, string idleMessage = null);
    }
}
