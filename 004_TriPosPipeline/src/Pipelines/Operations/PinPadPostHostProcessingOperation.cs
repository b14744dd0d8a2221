/*
 * Runs after the host has answered. It hands the host response to the lane's custom flow for
 * post-host card processing and records the result on the DTO. If that result is Error and the pad
 * waits for card removal, the pad is reset. Any exception is treated as a lost device connection:
 * it is logged with the lane id and the transaction is cancelled with ConnectionError.
 */
using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class PinPadPostHostProcessingOperation : Operation<IPinPadPostHostProcessingDto>
    {
        public override async Task ExecuteAsync(IPinPadPostHostProcessingDto data)
        {
            try
            {
                Log.Trace(LogMessages.PostProcess, data);
                OfflineProcessingResult postHostProcessResult = await data.CustomFlow.PostHostProcessingAsync(data.HostResponse).ConfigureAwait(false);
                Log.Debug($"Post-host process result is {postHostProcessResult}", data);
                Log.Trace(LogMessages.BuildTransactionResponse, data);
                data.PostHostProcessingResult = postHostProcessResult;

                // The reset happens only when the result is Error and the pad is set to wait for
                // the card to be removed; other results leave the pad as it is.
                if (postHostProcessResult == OfflineProcessingResult.Error && data.Lane.PinPad.WaitForCardToBeRemoved)
                {
                    Log.Debug("Resetting PIN pad after post-host processing error");
                    await data.Lane.PinPad.ResetAsync().ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // Config may be null, in which case the lane id is formatted as an empty value.
                Log.Error(String.Format(ErrorMessages.DeviceConnectionLost, data.Lane.Config?.LaneId), exception, data);
                await PinPadHelper.CancelTransactionAsync(data.Lane, TransactionFlowStatus.ConnectionError).ConfigureAwait(false);
                // A pending signature requirement is switched to a PIN pad error, so the response
                // does not ask for a signature that cannot be taken.
                if (data.SignatureStatusCodeDto.SignatureIsRequired())
                {
                    data.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                }
            }
        }
    }
}
