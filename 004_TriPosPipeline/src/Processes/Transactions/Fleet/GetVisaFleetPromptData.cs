/*
 * Decides which fleet prompts a Visa fleet transaction needs, fills in the values the card already
 * carries, and asks the PIN pad for the rest in one request. GetFleetPromptDataAsync resets the
 * base class's RequiredFleetPromptsList and fills it according to the entry mode: keyed defaults,
 * the swipe service indicator, or the chip's DF30 prompt groups. It then checks line items against
 * purchase restrictions, copies chip values into transactionData.Fleet, and drops prompts already
 * captured before prompting. The shared list and the Fleet fields carry state from step to step,
 * so the order of these calls matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public class GetVisaFleetPromptData : GetFleetPromptData
    {
        /// <summary>
        /// Keys are the seven-bit strings GetPromptsFromTagDF30 builds from one three-byte DF30
        /// group; a group whose key is missing here is silently skipped.
        /// </summary>
        public static readonly Dictionary<string, SupportedFleetPrompts> VisaFleetPrompts =
            new Dictionary<string, SupportedFleetPrompts>
            {
                {"0000101", SupportedFleetPrompts.OdometerReading},
                {"0000010", SupportedFleetPrompts.VehicleNumber},
                {"0000100", SupportedFleetPrompts.DriverNumber},
                {"0001001", SupportedFleetPrompts.JobNumber},
                {"0000001", SupportedFleetPrompts.UserID},
                {"0011000", SupportedFleetPrompts.TrailerNumber},
                {"1011011", SupportedFleetPrompts.FleetDriverName},
                {"1111100", SupportedFleetPrompts.HourMeter}
            };

        /// <summary>
        /// A chip tag listed here means the card supplies that prompt's value, so
        /// FindRequiredFleetPromptsFromTags drops the prompt.
        /// </summary>
        public static readonly Dictionary<EmvTag, SupportedFleetPrompts> FleetPromptsFromCard =
            new Dictionary<EmvTag, SupportedFleetPrompts>
            {
                {EmvTag.FleetVehicleNumber, SupportedFleetPrompts.VehicleNumber},
                {EmvTag.FleetDriverIDNumber, SupportedFleetPrompts.DriverNumber},
                {EmvTag.FleetUserID, SupportedFleetPrompts.UserID},
                {EmvTag.FleetJobNumber, SupportedFleetPrompts.JobNumber},
                {EmvTag.FleetTrailerNumber, SupportedFleetPrompts.TrailerNumber},
                {EmvTag.FleetAdditionalPromptData1, SupportedFleetPrompts.FleetDriverName},
                {EmvTag.FleetAdditionalPromptData2, SupportedFleetPrompts.HourMeter}
            };

        public override void FindRequiredFleetPromptsFromTags(TlvCollection tags)
        {
            // Without tags or without DF30 the list is left as reset, so the caller falls back to
            // the service indicator.
            if (tags != null && tags.ContainsKey(EmvTag.FleetPPAdditionalData))
            {
                // Stripping the dashes from BitConverter's "AB-CD" style text gives plain hex; the
                // parsed list replaces the current one.
                RequiredFleetPromptsList =
                    GetPromptsFromTagDF30(BitConverter.ToString(tags[EmvTag.FleetPPAdditionalData])
                        .Replace("-", ""));

                foreach (var fleetPrompt in FleetPromptsFromCard.Keys)
                {
                    if (tags.ContainsKey(fleetPrompt))
                    {
                        // Remove drops only the first occurrence, so a prompt listed twice in DF30
                        // keeps one copy until the later RemoveAll pass.
                        RequiredFleetPromptsList.Remove(FleetPromptsFromCard[fleetPrompt]);
                    }
                }
            }
        }

         /// <summary>
         /// True only when the first DF30 group whose hex starts with "29" has the top bit of its
         /// third byte set; later groups are never checked, and having no such group gives false.
         /// </summary>
         public bool isOdometerPrintOnTheReceipt(TlvCollection tags)
        {
            if (tags != null && tags.ContainsKey(EmvTag.FleetPPAdditionalData))
            {
                var tagDF30 = BitConverter.ToString(tags[EmvTag.FleetPPAdditionalData]).Replace("-", "");

                // The hex length must be a multiple of six, or Substring throws on the short tail.
                for (int i = 0; i < tagDF30.Length; i += 6)
                {
                    var promptTag = tagDF30.Substring(i, 6);

                    if (!string.IsNullOrEmpty(promptTag) && promptTag.StartsWith("29"))
                    {
                        var prompt = promptTag.Substring(4, 2);

                        // Example: "80" is 128, binary "10000000", so the result is true; "7F" is
                        // 127, binary "1111111", padded to "01111111", so the result is false.
                        // Padding to eight bits keeps the deciding leading zero.
                        if (Convert.ToString(Convert.ToInt64(prompt, 16), 2).PadLeft(prompt.Length*4, '0').StartsWith("1"))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Absent tags leave their Fleet field unchanged, and null tags change nothing; each value
        /// is the tag's bytes rendered as hex text and passed through ConvertHexToAscii.
        /// </summary>
        public override void FleetPromptFromCard(TlvCollection tags, ITransactionFlowDto transactionData, ILaneContext laneContext = null)
        {
            if (tags == null)
            {
                return;
            }

            if (tags.ContainsKey(EmvTag.FleetVehicleNumber))
            {
                transactionData.Fleet.FleetVehicleID =
                    BitConverter.ToString(tags[EmvTag.FleetVehicleNumber]).Replace("-", "").ConvertHexToAscii();
            }

            if (tags.ContainsKey(EmvTag.FleetDriverIDNumber))
            {
                transactionData.Fleet.FleetDriverNumber =
                    BitConverter.ToString(tags[EmvTag.FleetDriverIDNumber]).Replace("-", "").ConvertHexToAscii();
            }

            if (tags.ContainsKey(EmvTag.FleetUserID))
            {
                transactionData.Fleet.FleetUserID =
                    BitConverter.ToString(tags[EmvTag.FleetUserID]).Replace("-", "").ConvertHexToAscii();
            }

            if (tags.ContainsKey(EmvTag.FleetJobNumber))
            {
                transactionData.Fleet.FleetJobNumber =
                    BitConverter.ToString(tags[EmvTag.FleetJobNumber]).Replace("-", "").ConvertHexToAscii();
            }

            if (tags.ContainsKey(EmvTag.FleetTrailerNumber))
            {
                transactionData.Fleet.FleetTrailerNumber =
                    BitConverter.ToString(tags[EmvTag.FleetTrailerNumber]).Replace("-", "").ConvertHexToAscii();
            }

            if (tags.ContainsKey(EmvTag.FleetAdditionalPromptData1))
            {
                transactionData.Fleet.FleetAdditionalPromptedData1 =
                    BitConverter.ToString(tags[EmvTag.FleetAdditionalPromptData1]).Replace("-", "").ConvertHexToAscii();
            }

            if (tags.ContainsKey(EmvTag.FleetAdditionalPromptData2))
            {
                transactionData.Fleet.FleetAdditionalPromptedData2 =
                    BitConverter.ToString(tags[EmvTag.FleetAdditionalPromptData2]).Replace("-", "").ConvertHexToAscii();
            }
        }

        public override async Task GetFleetPromptDataAsync(ITransactionFlowDto transactionData,
            ILaneContext laneContext)
        {
            // Reset on every call so prompts from a previous call do not carry over.
            RequiredFleetPromptsList = new List<SupportedFleetPrompts>();

            await CheckIfFuelOnlyCardAsync(transactionData).ConfigureAwait(false);

            TlvCollection iccTags = null;
            var purchaseRestrictions = new VisaTagDF32Dto();

            // Tags are taken according to CardData.EntryMode, but the switch uses
            // transactionData.EntryMode; for non-chip card data iccTags stays null.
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
                    if (iccTags != null && iccTags.ContainsKey(EmvTag.FleetPolicyDirectorySelector))
                    {
                        // DF32 holds the purchase restrictions used after the switch; without it
                        // the default instance stands.
                        purchaseRestrictions = GetPurchaseRestrictionsFromDf32Tag.ParseVisaTagDF32Dto(iccTags.ContainsKey(EmvTag.FleetPolicyDirectorySelector) ? iccTags[EmvTag.FleetPolicyDirectorySelector] : null); 
                    }
                    
                    FindRequiredFleetPromptsFromTags(iccTags);

                    // If DF30 is missing, or the card supplied every prompt it lists, the service
                    // indicator decides instead.
                    if (RequiredFleetPromptsList.Count < 1)
                    {
                        FindRequiredFleetPromptsFromVariable430(transactionData.CardData.FleetServiceIndicator);
                    }

                    // Set only on the chip path; keyed and swiped entry leave the flag as it was.
                    transactionData.Fleet.IsFleetOdometerPrint = isOdometerPrintOnTheReceipt(iccTags);

                    break;
            }

            // DF32 restrictions take precedence; without the tag the legacy line-item check runs.
            if (iccTags != null && iccTags.ContainsKey(EmvTag.FleetPolicyDirectorySelector))
            {
                CheckPurchaseRestrictionsWithLineItems.AreLineItemsAllowed(transactionData, purchaseRestrictions);
            }
            else
            {
                CheckPurchaseRestrictionsWithLineItems.CheckLineItemsRestrictionsLegacy(transactionData);
            }
            

            // Must run before RemoveCapturedChipPromptsFromRequiredFleetPrompts, which reads the
            // Fleet fields set here.
            FleetPromptFromCard(iccTags, transactionData);

            var fleetPrompts = new FleetDto();

            // With nothing required the PIN pad is skipped, and MapFleetDto receives an empty
            // FleetDto.
            if (RequiredFleetPromptsList.Count > 0)
            {
                RemoveCapturedChipPromptsFromRequiredFleetPrompts(transactionData);

                fleetPrompts = await laneContext.PinPad.GetFleetPromptsAsync(RequiredFleetPromptsList)
                    .ConfigureAwait(false);
            }

            MapFleetDto(transactionData, fleetPrompts);
        }

        /// <summary>
        /// Each filled Fleet field removes every occurrence of the prompt paired with it below.
        /// This also trims lists built from the service indicator and lists left with duplicates.
        /// </summary>
        private void RemoveCapturedChipPromptsFromRequiredFleetPrompts(ITransactionFlowDto transactionData)
        {
            if (!string.IsNullOrEmpty(transactionData.Fleet.FleetVehicleID))
            {
                RequiredFleetPromptsList.RemoveAll(s => s == SupportedFleetPrompts.VehicleNumber);
            }

            if (!string.IsNullOrEmpty(transactionData.Fleet.FleetDriverNumber))
            {
                RequiredFleetPromptsList.RemoveAll(s => s == SupportedFleetPrompts.DriverNumber);
            }

            if (!string.IsNullOrEmpty(transactionData.Fleet.FleetUserID))
            {
                RequiredFleetPromptsList.RemoveAll(s => s == SupportedFleetPrompts.IDNumber);
            }

            if (!string.IsNullOrEmpty(transactionData.Fleet.FleetJobNumber))
            {
                RequiredFleetPromptsList.RemoveAll(s => s == SupportedFleetPrompts.SiteNumber);
            }

            if (!string.IsNullOrEmpty(transactionData.Fleet.FleetTrailerNumber))
            {
                RequiredFleetPromptsList.RemoveAll(s => s == SupportedFleetPrompts.TrailerNumber);
            }

            if (!string.IsNullOrEmpty(transactionData.Fleet.FleetAdditionalPromptedData1))
            {
                RequiredFleetPromptsList.RemoveAll(s => s == SupportedFleetPrompts.FleetDriverName);
            }

            if (!string.IsNullOrEmpty(transactionData.Fleet.FleetAdditionalPromptedData2))
            {
                RequiredFleetPromptsList.RemoveAll(s => s == SupportedFleetPrompts.HourMeter);
            }
        }

        /// <summary>
        /// Splits the hex into six-character groups and skips "000000" groups. Each remaining group
        /// is keyed by bits 20 and 21 and then bits 0 to 4 of its 24-bit binary form. Groups with
        /// unknown keys add nothing, and the list order follows the order of the groups.
        /// </summary>
        private static List<SupportedFleetPrompts> GetPromptsFromTagDF30(string tagDf30)
        {
            var activePromptsList = new List<SupportedFleetPrompts>();
            var rawPromptTagList = new List<string>();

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
                // Example: "280000" is binary "1010000000000000000000", padded to
                // "001010000000000000000000"; bits 20 and 21 give "00" and bits 0 to 4 give
                // "00101", so the key is "0000101", OdometerReading.
                var charArray = (Convert.ToString(Convert.ToInt64(tag, 16), 2).PadLeft(tag.Length * 4, '0'))
                    .ToCharArray();
                var combined = new string(new[]
                {
                    charArray[20], charArray[21], charArray[0], charArray[1],
                    charArray[2], charArray[3], charArray[4]
                });

                if (VisaFleetPrompts.ContainsKey(combined))
                {
                    activePromptsList.Add(VisaFleetPrompts[combined]);
                }

            }

            return activePromptsList;
        }
    }
}
