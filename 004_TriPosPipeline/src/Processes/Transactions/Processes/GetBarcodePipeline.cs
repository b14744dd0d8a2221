/*
 * Reads a barcode on a lane's PIN pad. The prompt is resolved first and the lane is marked as busy
 * on the PIN pad. Devices that support barcode reads then show a scan wait screen before
 * ScanBarcodeAsync runs with options built from the request. The scanned data is returned with the
 * lane id, and the finally block resets the device only where the wait screen was shown.
 */
using System;
using System.Threading.Tasks;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Pipeline.Common;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Resources;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class GetBarcodePipeline : IProcessRequest<BarcodeRequestDto, BarcodeResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;

        public GetBarcodePipeline(ILaneContextProvider laneContextProvider)
        {
            this.laneContextProvider = laneContextProvider;
        }

        public async Task<BarcodeResponseDto> ProcessRequestAsync(BarcodeRequestDto requestDto)
        {
            requestDto.ThrowIfArgIsNull(nameof(requestDto));

            var laneContext = await laneContextProvider.GetLane(requestDto).ConfigureAwait(false);
            return await GetBarcodeFromPinpadAsync(requestDto, laneContext).ConfigureAwait(false);
        }

        private async Task<BarcodeResponseDto> GetBarcodeFromPinpadAsync(BarcodeRequestDto requestDto, ILaneContext laneContext)
        {
            try
            {
                var prompt = requestDto.Message;

                // A message that parses as an integer, such as "42", is replaced with the literal
                // "MISSING PROMPT" rather than shown as a number.
                if (int.TryParse(prompt, out var msgInt)) { prompt = "MISSING PROMPT"; }

                if (prompt == null)
                {
                    var pinPadMessages = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);
                    // Only a null message gets a localized default: UseTrigger equal to false
                    // selects Scanning, and any other value selects PleaseScan.
                    prompt = requestDto?.UseTrigger == false ? pinPadMessages.Scanning : pinPadMessages.PleaseScan;
                }

                laneContext.LaneStatus = LaneStatus.PinPad;               

                if (laneContext.PinPad.CanDoBarcodeRead)
                {
                    var beginEvtArgs = new WaitBeginningEventArgs(BeginningEventAction.Scan) { Prompt = prompt };
                    await laneContext.PinPad.WaitAsync(beginEvtArgs).ConfigureAwait(false);
                }

                var barcodeData = await laneContext.PinPad.ScanBarcodeAsync(requestDto.ToScanOptions()).ConfigureAwait(false);
           
                return new BarcodeResponseDto(requestDto.LaneId, barcodeData);
            }
            finally
            {
                if (laneContext != null)
                {
                    // Reset mirrors the CanDoBarcodeRead check above, so devices that never showed
                    // the wait screen are not reset; this also runs when the scan throws.
                    if (laneContext.PinPad.CanDoBarcodeRead)
                    {
                        await laneContext.PinPad.ResetAsync().ConfigureAwait(false);
                    }

                    Log.Debug($"Releasing lane [{laneContext?.Config?.LaneId}]", laneContext);
                }
            }
        }        
    }
}
