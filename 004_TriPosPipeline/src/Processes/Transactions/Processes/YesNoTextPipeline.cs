namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    using System;
    using System.Threading.Tasks;
    using TriPos.Pipeline.Common;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;

    /// <summary>
    /// Implements a pipeline for handling Yes&No Text requests
    /// </summary>
    public class YesNoTextPipeline : IProcessRequest<YesNoTextRequestDto, SelectionResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;

        /// <summary>
        /// Set per request by ProcessRequestAsync and read by ReleaseLane, so one instance should
        /// not run two requests at once.
        /// </summary>
        private ILaneContext laneContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="YesNoTextPipeline" /> class.
        /// </summary>
        /// <param name="laneContextProvider">Provides access to the lane context</param>
        public YesNoTextPipeline(ILaneContextProvider laneContextProvider)
        {
            this.laneContextProvider = laneContextProvider;
        }

        /// <summary>
        /// Processes the specified Yes No Text request.
        /// </summary>
        /// <param name="request">
        /// The request to process.
        /// </param>
        /// <returns>
        /// A <see cref="SelectionResponseDto"/> representing the results of the Yes No Text processing.
        /// </returns>
        /// <exception cref="InvalidRequestException">
        /// Thrown if the Lane Id provided in the request is not valid.
        /// </exception>
        /// <exception cref="PinPadNotSupportedException">
        /// Thrown if the devices do not support Yes No Text.
        /// </exception>
        public async Task<SelectionResponseDto> ProcessRequestAsync(YesNoTextRequestDto request)
        {
            Log.Trace("Entering pipeline for YesNoText request", request);

            SelectionResponseDto selectionResponse = null;

            // Zero is rejected before any lane lookup, so no lane is touched and nothing needs
            // releasing.
            if (request.LaneId == 0)
            {
                throw new InvalidRequestException("Invalid lane ID.");
            }

            // Get lane context
            this.laneContext = await this.laneContextProvider.GetLane(request);
            // A missing lane and a lane without a PIN pad both give the same not-supported error.
            if (this.laneContext?.PinPad == null)
            {
                var ex = new PinPadNotSupportedException("Pinpad does not support GetYesNoText.");
                throw ex;
            }

            // Checked before the lane status changes, so an unsupported pad leaves the lane as it
            // was.
            if (!this.laneContext.PinPad.CanDoSelection)
            {
                var ex = new PinPadNotSupportedException("Selection feature is not supported for this PIN pad.");
                throw ex;
            }

            // Only this block sets the lane status, so the finally below runs only after the PIN
            // pad checks pass.
            try
            {
                this.laneContext.LaneStatus = LaneStatus.PinPad;
                var response = await this.laneContext.PinPad.GetYesNoTextAsync(request);
                // The pad's answer is converted to an index; Convert.ToInt32 gives 1 for true and
                // 0 for false.
                selectionResponse = new SelectionResponseDto() { SelectionIndex = Convert.ToInt32(response) };
            }
            catch
            {
                // The connection check runs before the rethrow, and the caller still gets the
                // original exception.
                Log.Debug($"Verifying PIN Pad connection for lane {request.LaneId}", request);

                // There was an exception in type exception handling region above, verify connection.
                await this.laneContext.PinPad.CheckConnectionAfterExceptionAsync();

                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the pad form is disabled after every
                // attempt.
                this.ReleaseLane();
            }

            return selectionResponse;
        }

        /// <summary>
        /// Reset lane and cancel pipeline
        /// </summary>
        private void ReleaseLane()
        {
            if (this.laneContext != null)
            {
                // Assumes Config and PinPad are set whenever laneContext is set, which holds after
                // the PIN pad checks.
                Log.Debug("Releasing lane " + this.laneContext.Config.LaneId, this.laneContext);

                // Release lane.
                this.laneContext.PinPad.DisableFormAsync();
            }
        }
    }
}
