/*
 * Holds a gateway communication URI string given at construction and returns it unchanged, without
 * parsing or checking it.
 */
namespace TriPos.PinPads.Common
{
    public class GatewayCommunicationUriProvider
    {
        private readonly string _gatewayCommunicationUriString;

        public GatewayCommunicationUriProvider(string gatewayCommunicationUriString)
        {
            _gatewayCommunicationUriString = gatewayCommunicationUriString;
        }

        public string GetUriString()
        {
            return _gatewayCommunicationUriString;
        }
    }
}
