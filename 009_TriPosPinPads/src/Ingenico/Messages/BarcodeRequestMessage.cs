/*
 * Builds and writes one barcode request packet: the identifier, a dot, the request code, then the
 * optional action code and payload, with nothing between them. Values are fixed at construction.
 * Send writes them through the transport with the caller's cancellation token.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Ingenico.Messages
{
    public class BarcodeRequestMessage
    {
        #region Constructor
        public BarcodeRequestMessage(IPinPadTransport transport, string identifierCode, string requestCode, string actionCode = null, string payload = null)
        {
            this.Transport = transport;
            IdentifierCode = identifierCode;
            RequestCode = requestCode;
            ActionCode = actionCode;
            Payload = payload;
        }
        #endregion

        #region Properties
        protected string IdentifierCode { get; set; }
        protected string RequestCode { get; set; }
        protected string ActionCode { get; set; }
        protected string Payload { get; set; }
        protected IPinPadTransport Transport { get; set; }

        #endregion Properties

        #region Methods
        public async Task Send(CancellationToken cancellationToken)
        {
            // A null ActionCode or Payload appends nothing, so a get request becomes 95.12 and a
            // set request becomes 94.1203. Any separators inside the payload must already be in
            // the string passed in.
            var packetBuilder = new StringBuilder(IdentifierCode + ".");
            packetBuilder.Append(RequestCode);
            packetBuilder.Append(ActionCode);
            packetBuilder.Append(Payload);
            await this.WritePacketAsync(packetBuilder.ToString(), cancellationToken).ConfigureAwait(false);
        }

        protected Task WritePacketAsync(string packet, CancellationToken cancellationToken)
        {
            return this.Transport.WritePacketAsync(packet, cancellationToken);
        }
        #endregion Methods
    }
}
