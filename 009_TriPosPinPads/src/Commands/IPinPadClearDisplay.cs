/*
 * Clears the pin pad display as an async command tied to a request Guid.
 */
using System;
using System.Threading.Tasks;

namespace TriPos.PinPads.Commands
{
    public interface IPinPadClearDisplay
    {
        Task ClearDisplayAsync(Guid requestGuid);
    }
}
