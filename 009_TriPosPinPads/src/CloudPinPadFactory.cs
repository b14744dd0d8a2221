using TriPos.PinPads.Common;
using TriPos.PinPads.Ingenico;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads
{
    /// <summary>
    /// Creates the PIN pad for a lane when running in the cloud setup.
    /// </summary>
    public class CloudPinPadFactory : IPinPadFactory
    {
        private const int NonUserInputTimeout = 10000;
        private const int RbaMaximumMessageLength = 244;

        private readonly IConfigFactory configFactory;

        public CloudPinPadFactory(IConfigFactory configFactory)
        {
            this.configFactory = configFactory;
        }

        /// <summary>
        /// Lanes are not stored on disk in the cloud: every lane gets the PIN pad of the cloud template lane
        /// (LaneHolder.GetLane), reached over TCP/IP at its address and port. An Ingenico RBA pad takes its device type
        /// and its Model from the template's model; the other drivers are built as on premises.
        /// </summary>
        public IPinPad Create(ILaneIdentifier laneIdentifier) 
        {
            IPinPad pinPad = null;
            var pinPadConfig = this.configFactory.GetMasterConfig().Lanes.GetLane(laneIdentifier.LaneId).PinPad;
            var pinPadType = pinPadConfig.Driver.ToEnumOrDefault(PinPadType.Unknown, true);
            var transport = PinPadTransportFactory.Create(pinPadType, pinPadConfig.IpAddress, pinPadConfig.IpPort);

            if (pinPadType == PinPadType.IngenicoRba)
            {
                var ingenicoRbaPinPad = new IngenicoRbaPinPad(transport);
                ingenicoRbaPinPad.SetCloudDefaultValues(pinPadConfig.Model);
                ingenicoRbaPinPad.Model = pinPadConfig.Model;
                pinPad = ingenicoRbaPinPad;
            }
            else
            {
                pinPad = new DistributedPinPadFactory(this.configFactory).Create(pinPadType, transport);
            }

            return pinPad;
        }
    }
}
