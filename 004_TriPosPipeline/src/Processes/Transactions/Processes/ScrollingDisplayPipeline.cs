/*
 * Shows a line item with subtotal, tax and total on a lane's PIN pad display. The lane is looked
 * up, stored in a field and marked as busy on the PIN pad. The values are then passed unchanged to
 * DisplayAsync with no scrolling direction, and an empty response signals success.
 */
using System.Threading.Tasks;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class ScrollingDisplayPipeline : IProcessRequest<ScrollingDisplayRequestDto, ScrollingDisplayResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        private ILaneContext laneContext;

        public ScrollingDisplayPipeline(ILaneContextProvider laneContextProvider)
        {
            this.laneContextProvider = laneContextProvider;
        }

        public async Task<ScrollingDisplayResponseDto> ProcessRequestAsync(ScrollingDisplayRequestDto request)
        {
            Log.Trace("Entering pipeline for Input request", request);

            request.ThrowIfArgIsNull(nameof(request));
            var displayResponseDto = new ScrollingDisplayResponseDto();

            laneContext = await laneContextProvider.GetLane(request);
            // A missing PIN pad is reported before the try, so it skips the connection check
            // below.
            if (laneContext.PinPad == null)
            {
                throw new PinPadNotSupportedException("Pinpad does not support displaying text.");
            }

            try
            {
                laneContext.LaneStatus = LaneStatus.PinPad;

                var scrollingDisplayData = new ScrollingDisplayData()
                {
                    LineItem = request.LineItem,
                    SubTotal = request.Subtotal,
                    Tax = request.Tax,
                    Total = request.Total,
                    Direction = ScrollingDirection.NotApplicable
                };

                await laneContext.PinPad.DisplayAsync(scrollingDisplayData);
            }
            catch (PinPadNotSupportedException)
            {
                // Rethrown as is, so an unsupported-device error never triggers the connection
                // check.
                throw;
            }
            catch
            {
                // If something goes wrong, re-verify that the pinpad is connected
                Log.Debug($"Verifying PIN Pad connection for lane {request.LaneId}", request);
                // Afterwards the original exception is rethrown unchanged, so the caller sees the
                // display failure rather than the outcome of the check.
                await laneContext.PinPad.CheckConnectionAfterExceptionAsync();

                throw;
            }

            return displayResponseDto;
        }
    }
}
