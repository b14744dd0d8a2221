/*
 * Prompts for text entry on the lane's PIN pad and returns what was typed. The lane is fetched
 * into the laneContext field and marked busy. The request is then stamped with the lane's
 * configured host processor and the pad language is set; only after that is input requested.
 * Timeouts and PinPadExceptions set exceptionOccured, which the finally block uses to check the
 * pad connection before releasing the lane through ReleaseLaneAsync.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class InputPipeline : IProcessRequest<InputRequestDto, InputResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        private readonly IConfigFactory configFactory;
        private ILaneContext laneContext;

        /// <summary>
        /// Gets input from PIN pad.
        /// JsonSting Request example - "{\n  \"LaneId\": \"1\",\n  \"MinLength\": 1,\n  \"MaxLength\":10,\n  \"DisplayFormat\": 20,\n  \"DisplayMessage\": \"Enter Amount\",\n  \"LaneIdAccount\": 21\n}"
        /// </summary>
        public InputPipeline(ILaneContextProvider laneContextProvider, IConfigFactory configFactory)
        {
            this.laneContextProvider = laneContextProvider;
            this.configFactory = configFactory;
        }

        public async Task<InputResponseDto> ProcessRequestAsync(InputRequestDto request)
        {
            Log.Trace("Entering pipeline for Input request", request);

            bool exceptionOccured = false;
            InputResponseDto response = new InputResponseDto();
            // Fetched outside the try block, so a failed lookup, or the missing-pad exception
            // below, bypasses the finally block and the lane is not released.
            laneContext = await laneContextProvider.GetLane(request);

            if (laneContext.PinPad == null)
            {
                throw new PinPadNotSupportedException("Pinpad does not support GetInput.");
            }
            try
            {
                laneContext.LaneStatus = LaneStatus.PinPad;
                // Copied into the request before the pad call, so the pad receives the processor
                // from the lane's host configuration.
                request.Processor = laneContext.Config.Host.Processor;
                // Awaited before GetInputAsync, so the language change completes before the input
                // prompt starts.
                await PinPadHelper.SetLanguage(laneContext).ConfigureAwait(false);
                string gotBackText = await laneContext.PinPad.GetInputAsync(request);
                response.InputText = gotBackText;
            }
            catch (TimeoutException)
            {
                exceptionOccured = true;
                throw;
            }
            //GI-3
            catch (PinPadException pinpadEx)
            {
                exceptionOccured = true;
                // Only a cardholder cancel is absorbed: the response then carries empty text and
                // CancelTransaction, while any other status is rethrown. The flag is still set, so
                // even a cancel leads to a connection check.
                if (pinpadEx.Status != TransactionFlowStatus.CancelledByCardholder)
                {
                    throw;
                }
                response.InputText = string.Empty;
                response.CardholderAction = CardholderAction.CancelTransaction;
            }
            finally
            {
                // Exceptions other than TimeoutException and PinPadException skip the connection
                // check but still reach the release.
                if (laneContext != null)
                {
                    if (exceptionOccured)
                    {
                        Log.Debug($"Verifying PIN Pad connection for lane {request.LaneId}", request);
                        await laneContext.PinPad.CheckConnectionAfterExceptionAsync();
                    }

                    await ReleaseLaneAsync();
                }
            }
            return response;
        }

        private async Task ReleaseLaneAsync()
        {
            if (laneContext != null)
            {
                Log.Debug("Releasing lane " + laneContext.Config.LaneId.ToString(), laneContext);
                // Disables the form for every pad model, awaiting the call before the pipeline
                // returns.
                await laneContext.PinPad.DisableFormAsync();
            }
        }

    }
}
