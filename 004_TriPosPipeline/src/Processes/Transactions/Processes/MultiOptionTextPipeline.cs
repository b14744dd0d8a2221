/*
 * Shows a list of text options on the lane's PIN pad and returns the selection index the pad
 * reports. The lane is fetched into the laneContext field inside the try block, so a failed lookup
 * also goes through the catch. That catch checks the pad connection whenever a lane was found,
 * then rethrows. ReleaseLane runs afterwards in finally, and PopulateResponseDto wraps the index
 * in the response.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Shared.Logging;
using System.Threading.Tasks;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class MultiOptionTextPipeline : IProcessRequest<GetSelectionTextRequestDto, SelectionResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        private ILaneContext laneContext;

        /// <summary>
        /// Retrieves selection index corresponding to optionText parameter . 
        /// </summary>
        public MultiOptionTextPipeline(ILaneContextProvider laneContextProvider)
        {
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            this.laneContextProvider = laneContextProvider;
        }

        public async Task<SelectionResponseDto> ProcessRequestAsync(GetSelectionTextRequestDto request)
        {
            Log.Trace("Entering pipeline for custom selection request", request);

            request.ThrowIfArgIsNull(nameof(request));
            // Starts at -1, but every failure path rethrows, so the response carries -1 only if
            // the pad itself returns it.
            int selectionIndexResult = -1;

            try
            {
                await InitializePipeline(request);

                // A pad without selection support throws here, and the catch below still runs a
                // connection check for it because it catches every exception.
                if (!laneContext.PinPad.CanDoSelection)
                {
                    throw new PinPadNotSupportedException("Selection feature is not supported for this PIN pad.");
                }

                laneContext.LaneStatus = LaneStatus.PinPad;
                //MO-22: Process Request
                selectionIndexResult = await laneContext.PinPad.GetSelectionTextAsync(request);
            }
            catch
            {
                // Runs before the finally block, so the connection is checked before ReleaseLane
                // disables the form.
                if (laneContext != null)
                {
                    Log.Debug($"Verifying PIN Pad connection for lane {request.LaneId}", request);
                    await laneContext.PinPad.CheckConnectionAfterExceptionAsync();
                }

                throw;
            }
            finally
            {
                ReleaseLane();
            }
            //MO-23: Return to API layer
            Log.Trace("Returning to API layer", request);
            return PopulateResponseDto(selectionIndexResult);
        }

        private async Task InitializePipeline(GetSelectionTextRequestDto request)
        {
            laneContext = await laneContextProvider.GetLane(request);
        }

        private void ReleaseLane()
        {
            if (laneContext != null)
            {
                // Disables the form for whichever lane was fetched, on both success and failure.
                Log.Debug("Releasing lane " + laneContext.Config.LaneId.ToString(), laneContext);
                laneContext.PinPad.DisableFormAsync();
            }
        }

        private SelectionResponseDto PopulateResponseDto(int selectionIndexResult)
        {
            Log.Debug("Populating response DTO to send back to API layer", laneContext);
            return new SelectionResponseDto
            {
                SelectionIndex = selectionIndexResult
            };
        }
    }
}
