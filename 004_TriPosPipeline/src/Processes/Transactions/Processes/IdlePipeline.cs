/*
 * Resets the PIN pad of the lane named in the request and answers with an empty response. A
 * missing pad is reported by rethrowing PinPadNotSupportedException untouched. Any other failure
 * sets exceptionOccured, so the finally block checks the pad connection before the exception
 * continues to the caller.
 */
using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class IdlePipeline : IProcessRequest<IdleRequestDto, IdleResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        private readonly IConfigFactory configFactory;

        public IdlePipeline(ILaneContextProvider laneContextProvider, IConfigFactory configFactory)
        {
            this.laneContextProvider = laneContextProvider;
            this.configFactory = configFactory;
        }

        public async Task<IdleResponseDto> ProcessRequestAsync(IdleRequestDto request)
        {
            Log.Trace("Entering pipeline for idle request", request);

            bool exceptionOccured = false;

            // Kept local and starting at null, so when GetLane itself fails the finally block sees
            // null and skips the connection check.
            ILaneContext laneContext = null;
            try
            {
                laneContext = await laneContextProvider.GetLane(request);
                if (laneContext.PinPad == null)
                {
                    throw new PinPadNotSupportedException("PIN pad not found");
                }

                laneContext.LaneStatus = LaneStatus.PinPad;
                await laneContext.PinPad.ResetAsync();
            }
            catch (PinPadNotSupportedException)
            {
                throw;
            }
            catch
            {
                // The flag is set before rethrowing so the finally block, which runs next, knows a
                // non-support failure happened.
                exceptionOccured = true;
                throw;
            }
            finally
            {
                if (exceptionOccured && laneContext != null)
                {
                    Log.Debug($"Verifying PIN Pad connection for lane {request.LaneId}", request);
                    await laneContext.PinPad.CheckConnectionAfterExceptionAsync();
                }
                // Only a log entry; nothing in this block changes the lane's status.
                Log.Debug("Setting lane not in use", request);
            }

            return new IdleResponseDto();
        }
    }
}
