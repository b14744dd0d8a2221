/*
 * Collects Mastercard fleet prompts for one transaction: it resets the shared list, rejects
 * fuel-only cards, then chooses the prompt source by how the transaction was entered. Chip entries
 * try the form factor tag first and fall back to the service indicator digits when that yields
 * nothing. The pin pad is asked only when at least one prompt is required.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Models;


namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public partial class GetMastercardFleetPromptData : GetFleetPromptData
    {
        /// <summary>
        /// Replaces the list only when the form factor tag is present; otherwise the empty list set
        /// by GetFleetPromptDataAsync stays, which triggers the indicator fallback.
        /// </summary>
        public override void FindRequiredFleetPromptsFromTags(TlvCollection tags)
        {
            if (tags != null && tags.ContainsKey(EmvTag.FormFactorIndicator))
            {
                RequiredFleetPromptsList = GetPromptsFromTag9F6E(tags);
            }
           
        }

        public override async Task GetFleetPromptDataAsync(ITransactionFlowDto transactionData, ILaneContext laneContext)
        {
            // A fresh list on each call keeps prompts from an earlier transaction on the same
            // instance out of this one.
            RequiredFleetPromptsList = new System.Collections.Generic.List<SupportedFleetPrompts>();
            await CheckIfFuelOnlyCardAsync(transactionData).ConfigureAwait(false);
            TlvCollection tags = null;
            // Tags follow the card data's own entry mode, while the switch below uses the
            // transaction's. When the card data mode is neither chip type, tags stay null, and
            // FindRequiredFleetPromptsFromTags treats that as no tag.
            if (transactionData.CardData.EntryMode == TransactionDataEntryModeDto.ContactIcc)
            {
                tags = (transactionData.CardData as ContactIccCardData).Tags;
            }
            else if (transactionData.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
            {
                tags = (transactionData.CardData as ContactlessIccCardData).Tags;
            }

            switch (transactionData.EntryMode)
            {
                case TransactionDataEntryModeDto.Keyed:
                    FindRequiredFleetPromptsForManualEntry();
                    break;
                case TransactionDataEntryModeDto.Swiped:
                    // get prompts from Variable 430 service indicator
                    FindRequiredFleetPromptsFromVariable430(transactionData.CardData.FleetServiceIndicator);
                    break;
                case TransactionDataEntryModeDto.ContactIcc:
                case TransactionDataEntryModeDto.ContactlessIcc:
                    // Here check 9F6E which is Fleet Card Product Definition Data.
                    FindRequiredFleetPromptsFromTags(tags);
                    if (RequiredFleetPromptsList.Count < 1)
                    {
                        FindRequiredFleetPromptsFromVariable430(transactionData.CardData.FleetServiceIndicator);
                    }
                    break;
            }

            // Entry modes not listed above leave the list empty and skip the pin pad; when
            // prompting does happen, laneContext must be non-null.
            if (RequiredFleetPromptsList.Count > 0)
            {
                var fleetDto = await laneContext.PinPad.GetFleetPromptsAsync(RequiredFleetPromptsList).ConfigureAwait(false);
                //Map FleetDto to FleetPromt Object
                MapFleetDto(transactionData, fleetDto);
            }
        }
    }
}
