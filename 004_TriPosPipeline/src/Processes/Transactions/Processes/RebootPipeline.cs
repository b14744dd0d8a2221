/*
 * Sends a reboot command to a lane's PIN pad. The lane is looked up from the request, and a lane
 * without a PIN pad is rejected. The lane status is then set to PinPad before RebootAsync is
 * awaited with false. An empty response is returned once that call completes.
 */
using System.Threading.Tasks;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Pipeline.Common;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class RebootPipeline : IProcessRequest<RebootRequestDto, RebootResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        private readonly IConfigFactory configFactory;

        public RebootPipeline(ILaneContextProvider laneContextProvider, IConfigFactory configFactory)
        {
            this.laneContextProvider = laneContextProvider;
            this.configFactory = configFactory;
        }

        public async Task<RebootResponseDto> ProcessRequestAsync(RebootRequestDto request)
        {
            Log.Trace("Entering pipeline for Reboot request", request);

            var lane = await laneContextProvider.GetLane(request);
            if (lane.PinPad == null)
            {
                throw new PinPadNotSupportedException("PIN pad not found");
            }

            lane.LaneStatus = LaneStatus.PinPad;

            Log.Debug($"Sending a Reboot command to the device", request);
            await lane.PinPad.RebootAsync(false);

            return new RebootResponseDto();
        }
    }
}
