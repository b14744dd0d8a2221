/*
 * Works out which fleet prompts a card needs and copies the answers back onto the transaction.
 * Subclasses fill the shared RequiredFleetPromptsList from one of three sources: the digit string
 * in the card's fleet service indicator, the chip form factor tag (falling back to which
 * Mastercard transaction-context tags are present), or a fixed pair for keyed entry. The base
 * class never creates that list, so a subclass must assign it before any finder that appends runs.
 * Once the pin pad has collected the prompts, MapFleetDto merges the non-empty answers into
 * transactionData.Fleet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;
using ServiceStack;
using System.Diagnostics.CodeAnalysis;


namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public abstract class GetFleetPromptData : IGetFleetPromptData
    {
        /// <summary>
        /// Shared state between the finder methods and the subclass's prompting step; base methods
        /// only append to it, while a subclass's FindRequiredFleetPromptsFromTags may replace it
        /// outright.
        /// </summary>
        protected List<SupportedFleetPrompts> RequiredFleetPromptsList { get; set; }

        /// <summary>
        /// Each key is a character position in the fleet service indicator string; position 0 has
        /// no entry because CheckIfFuelOnlyCardAsync reads that digit as the fuel-only flag.
        /// </summary>
        private static readonly Dictionary<int, SupportedFleetPrompts> FleetPrompts =
            new Dictionary<int, SupportedFleetPrompts>
            {
                { 1, SupportedFleetPrompts.Odometer },
                { 2, SupportedFleetPrompts.VehicleNumber },
                { 3, SupportedFleetPrompts.DriverIdNumber },
                { 4, SupportedFleetPrompts.DriverLicense },
                { 5, SupportedFleetPrompts.UserID },
                { 6, SupportedFleetPrompts.FleetData },
                { 7, SupportedFleetPrompts.PromptForDepartmentNumber },
                { 8, SupportedFleetPrompts.PromptForServiceType },
                { 9, SupportedFleetPrompts.MastercardPromptForVehicleOdometerReading },
                { 10, SupportedFleetPrompts.PromptForJobNumber },
                { 11, SupportedFleetPrompts.MastercardPromptForHubometerReading },
                { 12, SupportedFleetPrompts.PromptForMileage }
            };

        /// <summary>
        /// A prompt is required when its key tag is present in the card's tags at all, and tag
        /// values are never inspected; DriverLicense, UserID and PromptForMileage have no tag here.
        /// </summary>
        protected static readonly Dictionary<EmvTag, SupportedFleetPrompts> MastercardFleetPrompts =
            new Dictionary<EmvTag, SupportedFleetPrompts>
            {
                { EmvTag.TransactionContextAdditionalInformation, SupportedFleetPrompts.Odometer },
                { EmvTag.TransactionContextAdditionalPromptingInformation, SupportedFleetPrompts.VehicleNumber },
                { EmvTag.TransactionContextPromptForData, SupportedFleetPrompts.DriverIdNumber },
                { EmvTag.TransactionContextDataRecords, SupportedFleetPrompts.FleetData },
                { EmvTag.TransactionContextRetailMerchantInformation, SupportedFleetPrompts.PromptForDepartmentNumber },
                { EmvTag.TransactionContextServicesAvailable, SupportedFleetPrompts.PromptForServiceType },
                { EmvTag.TransactionContextSupportedProducts, SupportedFleetPrompts.MastercardPromptForVehicleOdometerReading },
                { EmvTag.TransactionContextCarriedOutOfBandData, SupportedFleetPrompts.PromptForJobNumber },
                { EmvTag.TransactionContextRRRelevantData, SupportedFleetPrompts.MastercardPromptForHubometerReading },
            };

        public abstract void FindRequiredFleetPromptsFromTags(TlvCollection tags);

        public virtual void FleetPromptFromCard(TlvCollection tags, ITransactionFlowDto transactionData, ILaneContext laneContext = null) { }
        public abstract Task GetFleetPromptDataAsync(ITransactionFlowDto transactionData, ILaneContext laneContext);

        /// <summary>
        /// Converts each character to a digit by subtracting '0' and, from position 1 on, adds the
        /// prompt at that position when the digit is 1; for example "0101" adds Odometer (position
        /// 1) and DriverIdNumber (position 3). Null or empty input adds nothing, and positions past
        /// 12 must not hold a 1, since FleetPrompts has no key for them and the lookup throws.
        /// </summary>
        public virtual void FindRequiredFleetPromptsFromVariable430(string fleetServiceIndicator)
        {
            if (!string.IsNullOrEmpty(fleetServiceIndicator))
            {
                var fscArr = fleetServiceIndicator.Select(c => c - '0').ToArray();
                for (var i = 1; i < fscArr.Length; i++)
                {
                    if (fscArr[i] == 1)
                    {
                        RequiredFleetPromptsList.Add(FleetPrompts[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the first digit of the indicator. A 1 there shows a message on the lane's pin
        /// pad, passing 2000 as its display time, and then throws InvalidCardForService, so no
        /// prompting follows; a null or empty indicator passes through.
        /// </summary>
        public virtual async Task CheckIfFuelOnlyCardAsync(ITransactionFlowDto transactionData)
        {
            if (!string.IsNullOrEmpty(transactionData.CardData.FleetServiceIndicator))
            {
                var fscArr = transactionData.CardData.FleetServiceIndicator.Select(c => c - '0').ToArray();
                if (fscArr[0] == 1)
                {
                    await PinPadHelper.DisplayTimedMessageAsync("Fuel Only Card not supported.", false, transactionData.Lane, 2000)
                            .ConfigureAwait(true);

                    throw new TransactionFlowException("Fuel Only Card is not supported.", TransactionFlowStatus.InvalidCardForService);
                }
            }
        }

        /// <summary>
        /// Returns whether the parsed integer lies in the inclusive range; for example "15" with 10
        /// and 20 gives true and "21" gives false.
        /// </summary>
        public static bool IsWithin(string value, int minimum, int maximum)
        {
           
            if (!Int32.TryParse(value, out int code) && code > 999)
            {
                throw new TransactionFlowException($"{value} Invalid Product Code.");
            }

            return code >= minimum && code <= maximum;
        }

        /// <summary>
        /// Appends a fixed pair without looking at card data; calling it twice on the same list
        /// adds both entries twice.
        /// </summary>
        public virtual void FindRequiredFleetPromptsForManualEntry()
        {
            RequiredFleetPromptsList.Add(SupportedFleetPrompts.Odometer);
            RequiredFleetPromptsList.Add(SupportedFleetPrompts.DriverIdNumber);
        }

        /// <summary>
        /// Copies a field only when the prompt result holds a non-empty value, so a blank answer
        /// keeps whatever the transaction's Fleet object already had. Both fleetDto and
        /// transactionData.Fleet are dereferenced and must be non-null.
        /// </summary>
        public virtual void MapFleetDto(ITransactionFlowDto transactionData, FleetDto fleetDto)
        {
            if (!string.IsNullOrEmpty(fleetDto.FleetOdometer))
            {
                transactionData.Fleet.FleetOdometer = fleetDto.FleetOdometer;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetVehicleID))
            {
                transactionData.Fleet.FleetVehicleID = fleetDto.FleetVehicleID;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetVehicleNumber))
            {
                transactionData.Fleet.FleetVehicleNumber = fleetDto.FleetVehicleNumber;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetDriverNumber))
            {
                transactionData.Fleet.FleetDriverNumber = fleetDto.FleetDriverNumber;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetJobNumber))
            {
                transactionData.Fleet.FleetJobNumber = fleetDto.FleetJobNumber;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetDriverLicenseNumber))
            {
                transactionData.Fleet.FleetDriverLicenseNumber = fleetDto.FleetDriverLicenseNumber;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetUserID))
            {
                transactionData.Fleet.FleetUserID = fleetDto.FleetUserID;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetData))
            {
                transactionData.Fleet.FleetData = fleetDto.FleetData;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetDepartmentNumber))
            {
                transactionData.Fleet.FleetDepartmentNumber = fleetDto.FleetDepartmentNumber;
            }
            if (!string.IsNullOrEmpty(fleetDto.FleetServiceType))
            {
                transactionData.Fleet.FleetServiceType = fleetDto.FleetServiceType;
            }
        }
        protected static List<SupportedFleetPrompts> GetPromptsFromTag9F6E(TlvCollection tags)
        {
            var PromptFlags = new List<SupportedFleetPrompts>();
            
            // The tag is read by indexer, so the caller must ensure it exists. Its bytes become an
            // uppercase hex string with no separators, for example {0x12, 0xAB} becomes "12AB".
            var tag9f6e = ParseTag9F6E(BitConverter.ToString(tags[EmvTag.FormFactorIndicator]).Replace("-", ""));
            if (!string.IsNullOrEmpty(tag9f6e.ProductTypeCode))
            {
                // Each hex character expands to four binary digits, with index 0 holding the most
                // significant bit; for example "0F" is 15, which becomes "1111" and is padded to
                // "00001111".
                var productTypeCode = Convert.ToString(Convert.ToInt64(tag9f6e.ProductTypeCode, 16), 2)
                    .PadLeft(tag9f6e.ProductTypeCode.Length * 4, '0')
                    .Select(c => c - '0').ToArray<int>();

                // With the top bit clear, the low four bits pick the prompts, so "0F" adds all
                // four. With it set, as in "80", these bits are ignored and the result comes from
                // which Mastercard context tags are present.
                if (productTypeCode[0] == 0)
                {
                    if (productTypeCode[7] == 1)
                        PromptFlags.Add(SupportedFleetPrompts.VehicleID);

                    if (productTypeCode[6] == 1)
                        PromptFlags.Add(SupportedFleetPrompts.VehicleNumber);

                    if (productTypeCode[5] == 1)
                        PromptFlags.Add(SupportedFleetPrompts.DriverIdNumber);

                    if (productTypeCode[4] == 1)
                        PromptFlags.Add(SupportedFleetPrompts.Odometer);
                }
                else
                {
                    PromptFlags = GetPromptsFromDftags(tags);
                }
            }

            return PromptFlags;
        }
        /// <summary>
        /// Result order follows the enumeration of MastercardFleetPrompts, and a null collection
        /// yields an empty list.
        /// </summary>
        protected static List<SupportedFleetPrompts> GetPromptsFromDftags(TlvCollection tags)
        {
            var flags = new List<SupportedFleetPrompts>();

            foreach (var tag in MastercardFleetPrompts.Keys)
            {
                if (tags != null)
                {
                    if (tags.ContainsKey(tag))
                    {
                        flags.Add(MastercardFleetPrompts[tag]);
                    }
                }
            }

            return flags;
        }

        /// <summary>
        /// Slices the hex string at fixed offsets, two characters per byte, and always reads the
        /// country code and identifier from the first eight characters. Layout "0003" carries a
        /// device type, so its later fields sit four characters further on than in layout "8003".
        /// Restrictions and product type code are filled only when the product identifier is
        /// "0001".
        /// </summary>
        protected static Tag9F6EDto ParseTag9F6E(string tag9f6e)
        {
            var tag9F6EDto = new Tag9F6EDto
            {
                CountryCode = tag9f6e.SafeSubstring(0, 4),
                UniqueIdentifier = tag9f6e.SafeSubstring(4, 4)
            };
            if (tag9F6EDto.UniqueIdentifier == "0003")
            {
                tag9F6EDto.DeviceType = tag9f6e.SafeSubstring(8, 4);
                tag9F6EDto.ProductIdentifier = tag9f6e.SafeSubstring(12, 4);
                if (tag9F6EDto.ProductIdentifier == "0001")
                {
                    tag9F6EDto.CardRestrictions = tag9f6e.SafeSubstring(16, 2);
                    tag9F6EDto.ProductTypeCode = tag9f6e.SafeSubstring(18, 2);
                }
            }

            if (tag9F6EDto.UniqueIdentifier == "8003")
            {
                tag9F6EDto.ProductIdentifier = tag9f6e.SafeSubstring(8, 4);
                if (tag9F6EDto.ProductIdentifier == "0001")
                {
                    tag9F6EDto.CardRestrictions = tag9f6e.SafeSubstring(12, 2);
                    tag9F6EDto.ProductTypeCode = tag9f6e.SafeSubstring(14, 2);

                }
            }

            return tag9F6EDto;
        }
    }
}
