/*
 * Shows a prompt with a set of choices on a lane's PIN pad and returns the index the pad reports.
 * The state for one request lives in instance fields: the lane context, the prompt text, the
 * parsed prompts and options, and the timeout flag. InitializePipelineAsync must therefore run
 * before ShouldDisplayMultiLinePrompt, DisplayTimedMessageAsync or ReleaseLaneAsync read them.
 * Every exception is rethrown after the finally block checks the connection, shows the optional
 * timed message and disables the form. That cleanup needs a lane context, so a failed lane lookup
 * skips it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using Log = TriPos.Shared.Logging.Log;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    /// <summary>
    /// This processor handles selection requests that contain options. Most notable use cases would be Offline Auth
    /// and Selection Multi-Option endpoints
    /// </summary>
    public class MultiOptionPipeline : IProcessRequest<PinPadSelectionRequestDto, SelectionResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        private string prompt;
        private string[] prompts;
        private string[] options;
        private ILaneContext laneContext;
        /// <summary>
        /// Set only on a TimeoutException, which switches the timed message from ThankYou to
        /// Cancelled.
        /// </summary>
        private bool pinPadTimedOut;

        public MultiOptionPipeline(ILaneContextProvider laneContextProvider)
        {
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.laneContextProvider = laneContextProvider;
        }

        public async Task<SelectionResponseDto> ProcessRequestAsync(PinPadSelectionRequestDto request)
        {
            Log.Trace("Entering pipeline for custom selection request", request);

            var exceptionOccured = false;
            request.ThrowIfArgIsNull(nameof(request));
            // The -1 never reaches the caller, because any failure is rethrown before
            // PopulateResponseDto runs.
            var selectionIndexResult = -1;

            try
            {
                await InitializePipelineAsync(request);

                if (!laneContext.PinPad.CanDoSelection)
                {
                    throw new PinPadNotSupportedException("Selection feature is not supported for this PIN pad.");
                }
                // Multi-line prompts replace the single Text prompt only when
                // ShouldDisplayMultiLinePrompt holds; the option list is the same either way.
                var selectionEventArgs = ShouldDisplayMultiLinePrompt() ? 
                    new GetSelectionBeginningEventArgs(BeginningEventAction.Show) { Prompts = prompts, Selections = options } :
                    new GetSelectionBeginningEventArgs(BeginningEventAction.Show) { Prompt = prompt, Selections = options };
                laneContext.LaneStatus = LaneStatus.PinPad;
                selectionIndexResult = await laneContext.PinPad.GetSelectionAsync(selectionEventArgs);
            }
            catch (TimeoutException)
            {
                exceptionOccured = true;
                pinPadTimedOut = true;
                throw;
            }
            catch
            {
                exceptionOccured = true;
                throw;
            }
            finally
            {
                // The lane context is null only when GetLane failed, in which case there is no pad
                // to check or release.
                if (laneContext != null)
                {
                    if (exceptionOccured)
                    {
                        Log.Debug($"Verifying PIN Pad connection for lane {request.LaneId}", request);
                        await laneContext.PinPad.CheckConnectionAfterExceptionAsync();
                    }
                    // These steps run on success too, so the timed message and the lane release
                    // always follow the selection once a lane was obtained.
                    await DisplayTimedMessageAsync(request);
                    await ReleaseLaneAsync();
                }
            }

            Log.Trace("Returning to API layer", request);
            return PopulateResponseDto(selectionIndexResult);
        }

        private bool ShouldDisplayMultiLinePrompt()
        {
            // MultiLineText "|Enter choice" gives ["", "Enter choice"], which qualifies because
            // one entry is not blank. A lone "|" gives two empty strings, so the prompt falls back
            // to Text.
            return laneContext.PinPad.CanDoMultiLineDisplay && prompts?.Length > 0 && prompts.Any(s => !string.IsNullOrWhiteSpace(s));
        }

        private async Task InitializePipelineAsync(PinPadSelectionRequestDto request)
        {
            laneContext = await laneContextProvider.GetLane(request);
            prompt = request.Text;
            prompts = ParseMultiLineText(request.MultiLineText);
            options = ParseOptions(request.Options);
        }

        private async Task DisplayTimedMessageAsync(PinPadSelectionRequestDto request)
        {
            if (request.DisplayTimedMessage)
            {
                var pinPadMessage = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);

                await PinPadHelper.DisplayTimedMessageAsync(pinPadTimedOut ? pinPadMessage.Cancelled : pinPadMessage.ThankYou, true, laneContext);
            }
        }

        private string[] ParseOptions(string requestOptions)
        {
            // "Yes|No|Maybe" becomes three options. A null Options throws here after laneContext
            // is already set, so the finally cleanup still runs.
            return requestOptions.Split('|');
        }

        private string[] ParseMultiLineText(string requestMultiLineText)
        {
            // Unlike the options, a null MultiLineText yields null prompts rather than throwing.
            return requestMultiLineText?.Split('|');
        }

        private async Task ReleaseLaneAsync()
        {
            if (laneContext != null)
            {
                Log.Debug("Releasing lane " + laneContext.Config.LaneId, laneContext);
                await laneContext.PinPad.DisableFormAsync();
            }
        }

        private SelectionResponseDto PopulateResponseDto(int selectionIndexResult)
        {
            Log.Debug("Populating response DTO to send back to API layer", laneContext);

            var result = new SelectionResponseDto
            {
                SelectionIndex = selectionIndexResult
            };
            
            return result;
        }
    }
}
