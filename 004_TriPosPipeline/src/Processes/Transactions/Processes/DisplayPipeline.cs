/*
 * Shows caller-supplied text on the PIN pad of the lane named in the request, and returns an empty
 * response once the pad accepts it. ProcessRequestAsync looks up the lane through the provider and
 * stores it in the laneContext field. It then marks the lane as busy on the PIN pad and passes the
 * request to the pad's display call. The finally block then calls ReleaseLane, which reads that
 * same field to disable the pad form.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using System;
using System.Threading.Tasks;


namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class DisplayPipeline : IProcessRequest<DisplayRequestDto, DisplayResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        /// <summary>
        /// Set per request in ProcessRequestAsync and read by ReleaseLane; it stays null until a
        /// lane has been fetched.
        /// </summary>
        private ILaneContext laneContext;

        /// <summary>
        /// Displays a message on a PIN pad.
        /// displayReqt json string "{\n  \"LaneId\": \"1\",\n  \"DisplayFormat\": 20,\n  \"Items\": [\n    {\n      \"LineNumber\": 1,\n      \"Message\": \"Fifth string\",\n      \"DisplayFormat\": 20\n    }\n  ]\n}"
        /// </summary>
        public DisplayPipeline(ILaneContextProvider laneContextProvider)
        {
            this.laneContextProvider = laneContextProvider;
        }

        public async Task<DisplayResponseDto> ProcessRequestAsync(DisplayRequestDto request)
        {

            Log.Trace("Entering pipeline for Input request", request);
            DisplayResponseDto displayResponseDto = new DisplayResponseDto();

            ILaneContext context = await laneContextProvider.GetLane(request).ConfigureAwait(false);
            laneContext = context;
            if (laneContext.PinPad == null)
            {
                // Thrown before the try block, so ReleaseLane is not reached on this path.
                throw new PinPadNotSupportedException("Pinpad does not support displaying text.");
            }
            try
            {
                laneContext.LaneStatus = LaneStatus.PinPad;
                await laneContext.PinPad.DisplayAsync(request).ConfigureAwait(false);
            }
            catch (PinPadNotSupportedException)
            {
                // Rethrown as is, skipping the connection check done for other failures below.
                throw;
            }
            catch
            {
                Log.Debug($"Verifying PIN Pad connection for lane {request.LaneId}", request);
                // Any other failure first triggers a connection check on the pad; the original
                // exception is then rethrown with its stack intact.
                await laneContext.PinPad.CheckConnectionAfterExceptionAsync().ConfigureAwait(false);
                throw;
            }
            finally
            {
                ReleaseLane();
            }
            return displayResponseDto;
        }

        private void ReleaseLane()
        {
            if (laneContext == null)
                return;

            Log.Debug($"Releasing lane [{laneContext?.Config?.LaneId}]", laneContext);
            // The form is disabled only when the model string, upper-cased, contains neither of
            // the two listed names. For example, "vx805-x" becomes "VX805-X", matches, and is
            // skipped.
            if (laneContext.PinPad != null && !laneContext.PinPad.Model.ToUpper().Contains("VX690") && !laneContext.PinPad.Model.ToUpper().Contains("VX805"))
                laneContext.PinPad?.DisableFormAsync();
        }
    }
}
