/*
 * Captures a cardholder signature on a lane's PIN pad and maps the outcome to a signature status.
 * ProcessRequestAsync resolves the lane context and passes it to GetSignatureFromPinpadAsync. That
 * method returns early when the pad cannot take signatures; otherwise it shows the localized
 * signature prompt and waits for the entry. Three PIN pad failure statuses become response codes
 * instead of exceptions, and the finally block then verifies the pad connection and, when the
 * request asks for it, resets the pad.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class GetSignaturePipeline : IProcessRequest<SignatureRequestDto, SignatureResponseDto>
    {

        private readonly ILaneContextProvider laneContextProvider;

        public GetSignaturePipeline(ILaneContextProvider laneContextProvider)
        {
            this.laneContextProvider = laneContextProvider;
        }

        public async Task<SignatureResponseDto> ProcessRequestAsync(SignatureRequestDto requestDto)
        {
            requestDto.ThrowIfArgIsNull(nameof(requestDto));

            var laneContext = await laneContextProvider.GetLane(requestDto).ConfigureAwait(false);
            var signatureResponse = await GetSignatureFromPinpadAsync(requestDto, laneContext).ConfigureAwait(false);

            return signatureResponse;
        }

        private async Task<SignatureResponseDto> GetSignatureFromPinpadAsync(SignatureRequestDto requestDto, ILaneContext laneContext)
        {
            // This flag is set only by the three handled catches, so other exceptions skip the
            // connection check but still run the reset below.
            var exceptionOccured = false;
            // Returning before the try means the finally block does not run, so the pad is not
            // reset in this case.
            if (!laneContext.PinPad.CanDoSignatureEntry)
            {
                return new SignatureResponseDto(null, null, SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad, requestDto.LaneId);
            }
            try
            {
                var beginningEventArgs = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Show)
                {
                    Prompt = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo).Signature,
                    Format = laneContext.Config.Transaction.SignatureFormat,
                    GotoIdle = requestDto.GotoIdle
                };
                laneContext.LaneStatus = LaneStatus.PinPad;
                var signatureData = await laneContext.PinPad.GetSignatureEntryAsync(beginningEventArgs).ConfigureAwait(false);
                // A missing result is treated as an error rather than reported as a signature
                // status.
                if (signatureData == null)
                {
                    throw new TriPosException("an unexpected null value was returned from the pinpad .");
                }
                return new SignatureResponseDto(signatureData.Data, signatureData.Format, SignatureStatusCodeDto.SignaturePresent, requestDto.LaneId);
            }
            catch (PinPadException ex) when (ex.Status == TransactionFlowStatus.GetSignatureCancelled)
            {
                exceptionOccured = true;
                return new SignatureResponseDto(null, null, SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder, requestDto.LaneId);
            }
            catch (PinPadException ex) when (ex.Status == TransactionFlowStatus.GetSignatureAllowDeclineNotSupported)
            {
                exceptionOccured = true;
                Log.Error(ex.Message, ex, requestDto);
                return new SignatureResponseDto(null, null, SignatureStatusCodeDto.SignatureRequiredPinPadError, requestDto.LaneId);
            }
            catch (PinPadException ex) when (ex.Status == TransactionFlowStatus.GetSignatureInProgress)
            {
                exceptionOccured = true;
                Log.Error(ex.Message, ex, requestDto);
                return new SignatureResponseDto(null, null, SignatureStatusCodeDto.SignatureRequiredPinPadError, requestDto.LaneId);
            }
            finally
            {
                if (exceptionOccured)
                {
                    Log.Debug($"Verifying PIN Pad connection for lane {requestDto.LaneId}", requestDto);
                    await laneContext.PinPad.CheckConnectionAfterExceptionAsync().ConfigureAwait(false);
                }

                // The reset runs after a success as well as after a handled failure, whenever the
                // request wants a timed message or a return to idle.
                if (requestDto.DisplayTimedMessage || requestDto.GotoIdle)
                {
                    await laneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }
            }
        }
    }
}
