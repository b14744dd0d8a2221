/*
 * Builds the list of fleet prompts for a Voyager card and asks the PIN pad for them in one
 * request. GetFleetPromptDataAsync resets the shared RequiredFleetPromptsList and fills it from
 * keyed defaults, the swipe service indicator, or the chip's 9F6E tag. It then maps the PIN pad
 * answers into the transaction. This path copies no chip values and checks no purchase
 * restrictions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public class GetVoyagerFleetPromptData : GetFleetPromptData
    {
        public override void FindRequiredFleetPromptsFromTags(TlvCollection tags)
        {
            // The list is replaced only when 9F6E is present; otherwise it stays as reset by
            // GetFleetPromptDataAsync.
            if (tags != null && tags.ContainsKey(EmvTag.FleetCardAdditionalHostData))
            {
                RequiredFleetPromptsList = GetPromptsFromTag9F6E(tags);
            }
        }

        public override async Task GetFleetPromptDataAsync(ITransactionFlowDto transactionData,
            ILaneContext laneContext)
        {
            RequiredFleetPromptsList = new List<SupportedFleetPrompts>();

            await CheckIfFuelOnlyCardAsync(transactionData).ConfigureAwait(false);

            TlvCollection iccTags = null;

            if (transactionData.CardData.EntryMode == TransactionDataEntryModeDto.ContactIcc)
            {
                iccTags = ((ContactIccCardData) transactionData.CardData).Tags;
            }
            else if (transactionData.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
            {
                iccTags = ((ContactlessIccCardData) transactionData.CardData).Tags;
            }

            switch (transactionData.EntryMode)
            {
                case TransactionDataEntryModeDto.Keyed:
                    FindRequiredFleetPromptsForManualEntry();
                    break;
                case TransactionDataEntryModeDto.Swiped:
                    FindRequiredFleetPromptsFromVariable430(transactionData.CardData.FleetServiceIndicator);
                    break;
                case TransactionDataEntryModeDto.ContactIcc:
                case TransactionDataEntryModeDto.ContactlessIcc:
                    FindRequiredFleetPromptsFromTags(iccTags);

                    // An empty result from the chip tags falls back to the service indicator.
                    if (RequiredFleetPromptsList.Count < 1)
                    {
                        FindRequiredFleetPromptsFromVariable430(transactionData.CardData.FleetServiceIndicator);
                    }

                    break;
            }

            // With no prompts required, the PIN pad is not called and MapFleetDto does not run, so
            // transactionData.Fleet is left unchanged here.
            if (RequiredFleetPromptsList.Count > 0)
            {
                var fleetPrompts = await laneContext.PinPad.GetFleetPromptsAsync(RequiredFleetPromptsList)
                    .ConfigureAwait(false);

                MapFleetDto(transactionData, fleetPrompts);
            }
        }
    }
}
