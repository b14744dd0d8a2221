/*
 * Sets the pin pad clock as an async command tied to a request Guid.
 */
using System;
using System.Threading.Tasks;

namespace TriPos.PinPads.Commands.Clock
{
    public interface IPinPadSetClock
    {
        Task SetClockAsync(Guid requestGuid);
    }
}
