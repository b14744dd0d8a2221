/*
 * Works out the fleet prompts for a WEX card, asks the PIN pad for them, and records the card's
 * vehicle sequence number. GetFleetPromptDataAsync resets the shared RequiredFleetPromptsList and
 * fills it from fixed keyed defaults, the swipe service indicator, or the chip's DF30 prompt
 * groups. Only when prompts were needed does it map the PIN pad answers and then set
 * FleetVehicleNumber from the PIN pad or the chip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public class GetWexFleetPromptData : GetFleetPromptData
    {
        /// <summary>
        /// Keyed by the seven-bit strings GetPromptsFromTagDF30 builds; two keys map to Department,
        /// so a card listing both yields Department twice.
        /// </summary>
        public static readonly Dictionary<string, SupportedFleetPrompts> WexFleetPrompts =
            new Dictionary<string, SupportedFleetPrompts>
            {
                {"0000101", SupportedFleetPrompts.OdometerReading},
                {"0000010", SupportedFleetPrompts.VehicleNumber},
                {"0000100", SupportedFleetPrompts.DriverNumber},
                {"0001011", SupportedFleetPrompts.RefBTankID},
                {"0000011", SupportedFleetPrompts.RefATankID},
                {"0010101", SupportedFleetPrompts.SiteNumber},
                {"0011000", SupportedFleetPrompts.TrailerNumber},
                {"0000001", SupportedFleetPrompts.UserID},
                {"0010001", SupportedFleetPrompts.Department},
                {"0010011", SupportedFleetPrompts.Department},
                {"0010111", SupportedFleetPrompts.Trip},
                {"0000110", SupportedFleetPrompts.Hubometer},
                {"0000111", SupportedFleetPrompts.GallonsOfDEFAdded}
            };

        /// <summary>
        /// Appends to the list rather than replacing it; GetFleetPromptDataAsync has just reset the
        /// list, so keyed entry there asks for exactly these three prompts.
        /// </summary>
        public override void FindRequiredFleetPromptsForManualEntry()
        {
            RequiredFleetPromptsList.Add(SupportedFleetPrompts.OdometerReading);
            RequiredFleetPromptsList.Add(SupportedFleetPrompts.DriverNumber);
            //dual tank- promptRefAtank
            RequiredFleetPromptsList.Add(SupportedFleetPrompts.RefATankID);
        }

        /// <summary>
        /// Prompts whose values are already on the card stay in the list; without DF30 the list is
        /// left untouched.
        /// </summary>
        public override void FindRequiredFleetPromptsFromTags(TlvCollection tags)
        {
            if (tags != null && tags.ContainsKey(EmvTag.FleetPPAdditionalData))
            {
                RequiredFleetPromptsList =
                    GetPromptsFromTagDF30(BitConverter.ToString(tags[EmvTag.FleetPPAdditionalData])
                        .Replace("-", ""));
            }
        }

        /// <summary>
        /// The base member returns void, so this override starts the core work and does not hand
        /// its task back to the caller.
        /// </summary>
        public override async void FleetPromptFromCard(TlvCollection tags, ITransactionFlowDto transactionData, ILaneContext laneContext = null)
        {
            await FleetPromptFromCardCoreAsync(tags, transactionData, laneContext).ConfigureAwait(false);
        }

        private async Task FleetPromptFromCardCoreAsync(TlvCollection tags, ITransactionFlowDto transactionData, ILaneContext laneContext)
        {
          

            // Checks CardData.EntryMode; for a swiped card the sequence number comes from the PIN
            // pad, which needs a non-null laneContext.
            if (transactionData.CardData.EntryMode == TransactionDataEntryModeDto.Swiped)
            {
                transactionData.Fleet.FleetVehicleNumber = await laneContext.PinPad.GetFleetPDSeqNumberAsync(isFleetEnabled: true).ConfigureAwait(false);
            }

            // A chip tag value, when present, overwrites the PIN pad value. Example: bytes 12 34
            // 56 become "123456", and the first five characters, "12345", are kept; fewer than
            // three bytes makes Substring throw.
            if ((tags?.ContainsKey(EmvTag.FleetPDSequenceNumber) ?? false))
            {
                transactionData.Fleet.FleetVehicleNumber =
                    BitConverter.ToString(tags[EmvTag.FleetPDSequenceNumber]).Replace("-", "")
                        .Substring(0, 5);
            }
        }

        public override async Task GetFleetPromptDataAsync(ITransactionFlowDto transactionData,
            ILaneContext laneContext)
        {
            RequiredFleetPromptsList = new List<SupportedFleetPrompts>();

            await CheckIfFuelOnlyCardAsync(transactionData).ConfigureAwait(false);

            TlvCollection tags = null;

            if (transactionData.CardData.EntryMode == TransactionDataEntryModeDto.ContactIcc)
            {
                var chipCard = (ContactIccCardData) transactionData.CardData;
                tags = chipCard.Tags;
            }
            else if (transactionData.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
            {
                var chipCard = (ContactlessIccCardData) transactionData.CardData;
                tags = chipCard.Tags;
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
                    FindRequiredFleetPromptsFromTags(tags);

                    // An empty DF30 result falls back to the service indicator.
                    if (RequiredFleetPromptsList.Count < 1)
                    {
                        FindRequiredFleetPromptsFromVariable430(transactionData.CardData.FleetServiceIndicator);
                    }

                    break;
            }

            // No prompts means no PIN pad request, no mapping and no vehicle sequence number.
            if (RequiredFleetPromptsList.Count > 0)
            {
                var fleetPrompts = await laneContext.PinPad.GetFleetPromptsAsync(RequiredFleetPromptsList)
                    .ConfigureAwait(false);

                MapFleetDto(transactionData, fleetPrompts);
                // Runs after MapFleetDto, so the sequence number is written last.
                await FleetPromptFromCardCoreAsync(tags, transactionData, laneContext).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each six-hex group other than "000000" becomes a 24-bit binary string, and bits 20, 21,
        /// 0, 1, 2, 3 and 4 form the key looked up in WexFleetPrompts. Example: "100000" pads to
        /// "000100000000000000000000", giving "0000010", VehicleNumber.
        /// </summary>
        private static List<SupportedFleetPrompts> GetPromptsFromTagDF30(string tagDf30)
        {
            var activePromptsList = new List<SupportedFleetPrompts>();
            var rawPromptTagList = new List<string>();

            // The hex length must be a multiple of six, or Substring throws on the short tail.
            for (int i = 0; i < tagDf30.Length; i += 6)
            {
                var promptTag = tagDf30.Substring(i, 6);

                if (!string.IsNullOrEmpty(promptTag) && promptTag != "000000")
                {
                    rawPromptTagList.Add(promptTag);
                }
            }

            foreach (var tag in rawPromptTagList)
            {
                var charArray = (Convert.ToString(Convert.ToInt64(tag, 16), 2).PadLeft(tag.Length * 4, '0'))
                    .ToCharArray();
                var combined = new string(new[]
                {
                    charArray[20], charArray[21], charArray[0], charArray[1],
                    charArray[2], charArray[3], charArray[4]
                });

                if (WexFleetPrompts.ContainsKey(combined))
                {
                    activePromptsList.Add(WexFleetPrompts[combined]);
                }

            }

            return activePromptsList;
        }
    }
}
