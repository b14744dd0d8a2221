/*
 * Captures a cardholder signature on the lane's PIN pad and turns the outcome into a response that
 * carries a pinpad action and a signature status. The response starts as Continue with an empty
 * SignatureDto, and the try block fills in its status. Three filtered catch blocks translate
 * cancelled, timed-out and errored PinPadExceptions into fixed action/status pairs, and each sets
 * signatureCaptureFailure. The finally block reads that flag to decide on a connection check. Only
 * a SignaturePresent status lets the captured data and format be copied into the response.
 */
using TriPos.Pipeline.Common;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using System;
using System.Threading.Tasks;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    /// <summary>
    /// Gets Signature Data from the PIN Pad
    /// </summary>
    public class GetContractSignaturePipeline : IProcessRequest<RequestContractSignatureDto, RequestContractSignatureResponseDto>
    {

        private readonly ILaneContextProvider laneContextProvider;
        /// <summary>
        /// Holds the lane fetched for the current request; the finally block dereferences it when a
        /// capture failure was flagged.
        /// </summary>
        private ILaneContext laneContext;

        public GetContractSignaturePipeline(ILaneContextProvider laneContextProvider)
        {
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            this.laneContextProvider = laneContextProvider;
        }

        public async Task<RequestContractSignatureResponseDto> ProcessRequestAsync(RequestContractSignatureDto request)
        {
            Log.Trace("Entering pipeline for GetContractSignature request", request);

            // Set only by the three catch blocks; it decides whether the pad connection is checked
            // in finally.
            bool signatureCaptureFailure = false;
            request.ThrowIfArgIsNull(nameof(request));
            RequestContractSignatureResponseDto response = new RequestContractSignatureResponseDto { Signature = new SignatureDto(), CardHolderPinpadAction = CardHolderPinpadAction.Continue };
            SignatureData signature = null;
            try
            {
                laneContext = await laneContextProvider.GetLane(request).ConfigureAwait(false);
                if (laneContext.PinPad == null)
                {
                    throw new PinPadNotSupportedException("PIN pad does not support obtaining signature using the Contract semi-custom screen.");
                }
                // A pad that cannot take signatures yields a normal response with Cancel and a
                // not-supported status rather than an exception. Finally still runs, but the flag
                // is false, so no connection check happens.
                if (!laneContext.PinPad.CanDoSignatureEntry)
                {
                    response.CardHolderPinpadAction = CardHolderPinpadAction.Cancel;
                    response.Signature.SignatureStatusCode = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
                    return response;
                }

                // The signature format comes from the lane's transaction configuration and travels
                // with the beginning event into the pad call.
                var beginningEvent = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.DeviceRequired)
                {
                    Format = laneContext.Config.Transaction.SignatureFormat,
                };
                laneContext.LaneStatus = LaneStatus.PinPad;
                signature = await laneContext.PinPad.GetContractSignatureAsync(request, beginningEvent).ConfigureAwait(false);
                // The status is set before the null check; when no data comes back, the exception
                // below is raised instead of a response being returned.
                response.Signature.SignatureStatusCode = SignatureStatusCodeDto.SignaturePresent;

                if (signature == null)
                {
                    throw new UnableToObtainSignatureException("The PIN pad did not return any signature data.");
                }
            }
            catch (PinPadException pinpadEx) when (pinpadEx.Status == TransactionFlowStatus.CancelledByCardholder)
            {
                // A cardholder cancel maps to Cancel with the merchant-suppressed status and,
                // unlike the timeout and error cases, is not logged.
                response.CardHolderPinpadAction = CardHolderPinpadAction.Cancel;
                response.Signature.SignatureStatusCode = SignatureStatusCodeDto.SignatureRequiredButPromptSuppressedByMerchant;
                signatureCaptureFailure = true;
            }
            catch (PinPadException pinpadEx) when (pinpadEx.Status == TransactionFlowStatus.Timeout)
            {
                // A timeout maps to Retry and is logged together with the exception.
                response.CardHolderPinpadAction = CardHolderPinpadAction.Retry;
                response.Signature.SignatureStatusCode = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                signatureCaptureFailure = true;
                Log.Error(pinpadEx.Message, pinpadEx, request);

            }
            catch (PinPadException pinpadEx) when (pinpadEx.Status == TransactionFlowStatus.ExceptionEncountered)
            {
                // ExceptionEncountered maps to the TimeoutExceptionOccurred action paired with the
                // pad-error status.
                response.CardHolderPinpadAction = CardHolderPinpadAction.TimeoutExceptionOccurred;
                response.Signature.SignatureStatusCode = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                signatureCaptureFailure = true;
                Log.Error(pinpadEx.Message, pinpadEx, request);
            }
            finally
            {
                // PinPadExceptions with any other status, and all other exceptions, are not caught
                // above. They reach here with the flag still false, so they propagate without a
                // connection check.
                if (signatureCaptureFailure)
                {
                    Log.Debug($"Verifying PIN Pad connection for lane {request.LaneId}", request);
                    await laneContext.PinPad.CheckConnectionAfterExceptionAsync();
                }
            }
            // Add signature data and send response back 
            if (response.Signature.SignatureStatusCode == SignatureStatusCodeDto.SignaturePresent)
            {
                // Null-conditional access guards the copy, and Format is stored in its string form
                // for the DTO.
                response.Signature.SignatureData = signature?.Data;
                response.Signature.SignatureFormat = signature?.Format.ToString();
            }
            Log.Trace("Returning to API layer", request);
            return response;
        }
    }
}
