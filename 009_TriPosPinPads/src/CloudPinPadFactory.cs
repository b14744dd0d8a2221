using TriPos.PinPads.Common;
using TriPos.Shared.Common;

namespace TriPos.PinPads
{
    /// <summary>
    /// Creates the PIN pad for a lane when running in the cloud setup.
    /// </summary>
    public class CloudPinPadFactory : IPinPadFactory
    {
        private const int NonUserInputTimeout = 10000;
        private const int RbaMaximumMessageLength = 244;

        public IPinPad Create(ILaneIdentifier laneIdentifier) 
        {
            IPinPad pinPad = null;

            return pinPad;
        }
    }
}
