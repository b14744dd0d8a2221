using System.Collections.Concurrent;
using TriPos.PinPads.Common;
using TriPos.Shared.Common;

namespace TriPos.PinPads
{
    /// <summary>
    /// Provides a PIN pad for any lane by creating a new one through the factory on every call, so
    /// lookup fails only when the factory returns no PIN pad.
    /// </summary>
    public class CloudPinPadProvider : IPinPadProvider
    {
        private readonly IPinPadFactory pinPadFactory;

        public CloudPinPadProvider(IPinPadFactory pinPadFactory)
        {
            this.pinPadFactory = pinPadFactory;
        }

        public bool TryGetPinPad(ILaneIdentifier laneIdentifier, out IPinPad pinPad)
        {
            // Whatever the factory returns is handed out as is, and true is returned only when that
            // value is not null.
            pinPad = pinPadFactory.Create(laneIdentifier);

            return pinPad != null;
        }
    }
}
