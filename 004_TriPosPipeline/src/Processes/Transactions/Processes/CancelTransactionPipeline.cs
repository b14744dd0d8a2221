/*
 * Handles a cancel request for a lane's transaction while a quick chip pre-read is in progress.
 * The lane's status is switched to PinPad for the duration and put back in finally, and the
 * response reports whether this request itself reset the device. A wait for the amount is ended by
 * clearing the quick chip data and showing a timed cancelled message. An active card read is ended
 * by cancelling the PIN pad's token source, which leaves the running flow to react to it.
 */
using System;
using System.Threading.Tasks;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.PinPads;
using TriPos.Pipeline.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    /// <summary>
    /// Cancels a quick chip transaction only during a pre-read (the card is being read or the lane waits
    /// for the amount); any other state raises QuickChipCancelled.
    /// </summary>
    public class CancelTransactionPipeline : IProcessRequest<CancelTransactionRequestDto, CancelTransactionResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        private readonly IConfigFactory configFactory;

        public CancelTransactionPipeline(ILaneContextProvider laneContextProvider, IConfigFactory configFactory)
        {
            this.laneContextProvider = laneContextProvider;
            this.configFactory = configFactory;
        }

        public async Task<CancelTransactionResponseDto> ProcessRequestAsync(CancelTransactionRequestDto request)
        {
            Log.Trace("Entering pipeline for cancel Transaction request", request);

            var lane = await laneContextProvider.GetLane(request);
            var responseDto = new CancelTransactionResponseDto();

            // A lane without a PIN pad is rejected before any lane state changes.
            if (lane.PinPad == null)
            {
                throw new PinPadNotSupportedException("PIN pad not found");
            }

            var pinpadMsgs = new PinPadPromptMessagesLocalized(lane.PinPad.CultureInfo);
            // Kept so the finally block can restore the status seen at entry.
            var previousLaneStatus = lane.LaneStatus;

            try
            {
                lane.LaneStatus = LaneStatus.PinPad;

                if (lane.QuickChipData != null && lane.QuickChipData.QuickChipStep == QuickChipStep.PreRead)
                {
                    if (lane.QuickChipData.WaitingForAmount)
                    {
                        lane.QuickChipData.Clear();
                        await lane.PinPad.DisplayTimedMessageAsync(pinpadMsgs.Cancelled, 1000, true).ConfigureAwait(false);
                        // True tells the caller that this request cleared the pre-read and showed
                        // the cancelled message itself.
                        responseDto.ResetRequestedOnDevice = true;
                    }
                    else if (lane.PinPad.TokenSource != null)
                    {
                        lane.PinPad.TokenSource.Cancel();
                        // False because this request only signals cancellation and does not write
                        // to the screen.
                        responseDto.ResetRequestedOnDevice = false;
                    }
                    else
                    { 
                        // Reached when the pre-read is neither waiting for an amount nor has a
                        // token to cancel.
                        throw new PinPadException(TransactionFlowStatus.QuickChipCancelled, "Transaction cancellation cannot be requested at this stage.");
                    }                                            
                }
                else
                {
                    throw new PinPadException(TransactionFlowStatus.QuickChipCancelled, "Transaction cancellation cannot be requested at this stage.");
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Put back only if the cancelled flow has not set a status of its own meanwhile.
                if (lane.LaneStatus == LaneStatus.PinPad)
                {
                    lane.LaneStatus = previousLaneStatus;
                }
            }

            return responseDto;
        }
    }
}
