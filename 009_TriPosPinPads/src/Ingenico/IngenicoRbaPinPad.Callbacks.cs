/*
 * Runs a barcode scan on the Ingenico pad and finishes an offline EMV update after a transaction.
 * ScanBarcodeAsync sends every configuration and scan step through a BarcodeMessages object built
 * on this pad's Transport. It powers the reader on, starts a scan in either host-trigger or
 * auto-trigger mode, and waits for data. Its finally block powers the reader off again.
 * ProcessOfflineUpdateEmvParameters reads an EMV status flag and then resumes the EMV flow either
 * now or later. It then shows the approve or decline prompt unless the finalize event is for an
 * offline transaction.
 */
namespace TriPos.PinPads.Ingenico
{
    using System;
    using System.Threading.Tasks;
    using TriPos.PinPads;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Extensions;
    using TriPos.PinPads.Ingenico.Messages;
    using TriPos.Shared.Common;

    /// <summary>
    /// The Ingenico RBA implementation of IPinPad.
    /// </summary>
    public partial class IngenicoRbaPinPad : PinPad
    {
        /// <summary>
        /// Starts a barcode read.
        /// </summary>
        /// <param name="options">The input <see cref="BarcodeScanOptions" />.</param>
        /// <returns>The <see cref="T:Task{BarcodeRead}" />.</returns>
        /// <exception cref="NotImplementedException">Thrown if barcode scanning is not supported by the device.</exception>
        public override async Task<BarcodeRead> ScanBarcodeAsync(BarcodeScanOptions options = null)
        {
            // Set either from the device's scan data or, when a BarcodeResponseException is
            // caught, from that exception's status code.
            BarcodeRead barcode = null;

            // The check runs before any message is built, so a pad without barcode support gets no
            // barcode traffic.
            if (this.CanDoBarcodeRead)
            {
                try
                {
                    // initialize the builder, which wraps up the logic for dispatching messages
                    options = options ?? new BarcodeScanOptions();
                    BarcodeMessages barcodeMessages = new BarcodeMessages(this.Transport);

                    // set images if given
                    if (options.Image != null && options.Image != BarcodeImageMode.None)
                    {
                        // A null or None image mode skips this step and leaves the device's image
                        // setting unchanged.
                        await barcodeMessages.ConfigureImage(options.Image.Value);
                    }

                    // set illumination lights as needed
                    if (options.ScanLightsOn.HasValue && options.AimerLightsOn.HasValue)
                    {
                        // When both light values are given, one combined message is sent.
                        // Otherwise each value that is set is sent on its own, and any unset light
                        // is left as it is.
                        await barcodeMessages.ConfigureIllumination(options.ScanLightsOn.Value, options.AimerLightsOn.Value);
                    }
                    else
                    {
                        if (options.ScanLightsOn.HasValue)
                        {
                            await barcodeMessages.SetScanLights(options.ScanLightsOn.Value);
                        }

                        if (options.AimerLightsOn.HasValue)
                        {
                            await barcodeMessages.SetAimerLights(options.AimerLightsOn.Value);
                        }
                    }

                    // set host lighting if given
                    if (options.Lighting.HasValue)
                    {
                        await barcodeMessages.ConfigureLighting(options.Lighting.Value);
                    }

                    // power up
                    await barcodeMessages.SetPowerAsync(true);

                    // start decoding
                    if (options?.UseTrigger == false)
                    {
                        // in auto-trigger mode we need to trigger before starting scan
                        await barcodeMessages.SetTriggerAsync(false);
                        // Only an explicit UseTrigger of false takes this auto-trigger path. Null
                        // or true goes to the host-trigger branch.
                        await barcodeMessages.SetScanAsync(true);
                    }
                    else
                    {
                        // in host trigger mode we just need to start the scanner
                        await barcodeMessages.SetTriggerAsync(true);
                    }

                    try
                    {
                        // wait for scan data
                        try
                        {
                            // The wait is bounded by options.Timeout.
                            barcode = await barcodeMessages.GetBarcodeDataAsync(default, options.Timeout);
                        }
                        catch (TimeoutException)
                        {
                            // disable the scanner on timeout
                            if (options?.UseTrigger == false)
                            {
                                // in triggerless mode just turn off scanner
                                await barcodeMessages.SetScanAsync(false);
                            }

                            // The timeout is rethrown, so the caller still sees it. The outer
                            // finally still runs the trigger and power shutdown.
                            throw;
                        }
                    }
                    finally
                    {
                        // This mirrors the start branch, where null counts as host-trigger mode.
                        // The trigger is turned off whenever it was turned on. Power-off runs on
                        // success, timeout or any other exception.
                        if (options.UseTrigger != false)
                        {
                            // in host trigger mode disable the scanner
                            await barcodeMessages.SetTriggerAsync(false);
                        }

                        // power off the scanner
                        await barcodeMessages.SetPowerAsync(false);
                    }
                }
                catch (BarcodeResponseException e)
                {
                    // Device status errors do not propagate. They become a BarcodeRead that
                    // carries only a Result mapped by ToBarcodeReadResult. Other exceptions, such
                    // as TimeoutException, still reach the caller.
                    barcode = new BarcodeRead
                    {
                        Result = e.StatusCode.ToBarcodeReadResult(),
                    };
                }
            }
            else
            {
                throw new NotImplementedException($"Barcode scanning is not supported for the {this.rbaType}.");
            }

            return barcode;
        }

        private async Task ProcessOfflineUpdateEmvParameters(BeginningEventArgs beginEventArgs, OfflineProcessingResult offlineProcessingResult)
        {
            // Reads a one-character flag at StatusRequestEmvFlowSuspendedIndex. Only an exact "1"
            // leads into the resume handling.
            string rebootRequired = await this.SendStatusMessage(
                flagIndex: StatusRequestEmvFlowSuspendedIndex,
                flagValueLength: 1).ConfigureAwait(false);

            if (string.Equals(rebootRequired, "1"))
            {
                // Only the listed application versions do the extra packet read before resuming.
                if (this.ApplicationVersion == "230c"
                    || this.ApplicationVersion == "23.0.44.0005"
                    || this.ApplicationVersion == "23iG"
                    || this.ApplicationVersion == "23.50.16.0001")
                {
                    // If a card is still inserted, we must absorb it back to avoid errors when issuing the reboot command
                    try
                    {
                        // Any exception from the 500 read is swallowed, so a missing packet does
                        // not stop the resume step.
                        await this.Transport.ReadPacketAsync(500, true).ConfigureAwait(false);
                    }
                    catch
                    {
                    }
                }

                // Either resumes the EMV flow now with UserInputTimeout, or sets a flag and saves
                // state so the flow can be resumed by a later call.
                if (this.WaitForCardToBeRemoved == true)
                {
                    await this.ResumeEmvAndSkipBuiltInScreens(this.UserInputTimeout, false, false).ConfigureAwait(false);
                }
                else
                {
                    this._isResumeEmvFlowToBeCalledLater = true;
                    await this.SaveStateAsync().ConfigureAwait(false);
                }
            }

            if (beginEventArgs is FinalizeTransactionBeginningEventArgs finalizeTransactionBeginningEventArgs
                && finalizeTransactionBeginningEventArgs.IsOfflineTransaction == true)
            {
                // An offline finalize event returns here, after any resume handling but before any
                // prompt is displayed.
                return;
            }

            bool isVoid = (beginEventArgs as FinalizeTransactionBeginningEventArgs)?.TransactionType == TransactionType.Void;

            // A non-void event with an Approved offline result shows Prompt or DeclinePrompt
            // according to the event's own Approved flag.
            if (isVoid == false && offlineProcessingResult == OfflineProcessingResult.Approved)
            {
                await this.ingenicoPinPadDisplay.DisplayTextAsync(
                    (beginEventArgs as FinalizeTransactionBeginningEventArgs).Approved == true ?
                    beginEventArgs.Prompt : beginEventArgs.DeclinePrompt, this.RequestGuid)
                        .ConfigureAwait(false);
            }
            else
            {
                // Covers voids and non-approved offline results. For example, a void with an
                // Approved offline result shows Prompt, and a Declined result shows DeclinePrompt.
                await this.ingenicoPinPadDisplay.DisplayTextAsync(
                    offlineProcessingResult == OfflineProcessingResult.Approved || (beginEventArgs as FinalizeTransactionBeginningEventArgs)?.IsOfflineTransaction == true ?
                    beginEventArgs.Prompt : beginEventArgs.DeclinePrompt, this.RequestGuid)
                        .ConfigureAwait(false);
            }
        }
    }
}
