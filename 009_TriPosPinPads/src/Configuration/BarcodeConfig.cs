/*
 * Resets the pin pad's barcode reader and then enables all barcode symbologies over the injected
 * transport. A BarcodeResponseException from either step is logged with the request id and not
 * rethrown, so the caller's task completes normally.
 */
namespace TriPos.PinPads.Configuration
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Ingenico.Messages;
    using Shared.Logging;
    using Transport;

    public class BarcodeConfig : IBarcodeConfig
    {
        private readonly IPinPadTransport _pinPadTransport;

        public BarcodeConfig(IPinPadTransport transport)
        {
            _pinPadTransport = transport;
        }

        public async Task ConfigureBarcodeReader(Guid requestId, CancellationToken cancellationToken)
        {
            var barcodeMessages = new BarcodeMessages(_pinPadTransport);

            try
            {
                // If Reset throws, the enable step is skipped, because both calls sit in the same
                // try block.
                await barcodeMessages.Reset(cancellationToken).ConfigureAwait(false);
                await barcodeMessages.EnableAllSymbologiesAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (BarcodeResponseException ex)
            {
                Log.Error(ex, requestId);
            }

        }
    }
}
