/*
 * Runs the custom flow's pre-host step. When enhanced lane status is on, the lane is first marked
 * as prompting for PIN entry. An approved response is discarded when the card was pre-read. Any
 * other response is stored as the host response. For a stand-alone Quick Chip pad, any card still
 * inserted is then removed.
 */
using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class PreHostProcessingOperation : Operation<IPreHostProcessingDto>
    {
        public override async Task ExecuteAsync(IPreHostProcessingDto data)
        {
            Log.Trace(LogMessages.PreProcessTransaction, data);
            if (data.CustomFlow.LaneContext.Config.Application.EnhancedLaneStatus)
            {
                data.CustomFlow.LaneContext.LaneStatus = LaneStatus.PromptingForPinEntry;
            }

            // Captured before the flow runs; a null QuickChipData gives false.
            bool preRead = (data.CustomFlow.LaneContext.QuickChipData?.PreRead).GetValueOrDefault(false);
            var response = await data.CustomFlow.PreHostProcessingAsync().ConfigureAwait(false);
            Log.Debug($"Pre-host response is {(response != null ? "set" : "null")}", data);
            // For example, an approved response with preRead true stores null, while a declined or
            // null response, or any response without pre-read, is stored as it is.
            data.HostResponse = response is { IsApproved: true } && preRead ? null : response;

            if (data.CustomFlow.LaneContext != null && data.CustomFlow.LaneContext.PinPad != null && data.CustomFlow.LaneContext.PinPad.IsStandAloneQuickChip)
            {
                var initialWaitForCardToBeRemoved = data.CustomFlow.LaneContext.PinPad.WaitForCardToBeRemoved;
                // Forces card removal to be awaited during this step; the pad's own setting is put
                // back afterwards.
                data.CustomFlow.LaneContext.PinPad.WaitForCardToBeRemoved = true;
                if (await data.CustomFlow.LaneContext.PinPad.CheckIfACardIsInsertedAsync().ConfigureAwait(false))
                {
                    await PinPadHelper.RemoveCardAsync(data.CustomFlow.LaneContext).ConfigureAwait(false);
                }

                data.CustomFlow.LaneContext.PinPad.WaitForCardToBeRemoved = initialWaitForCardToBeRemoved;
            }
        }
    }
}
