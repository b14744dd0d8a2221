/*
 * Unpacks an 8-byte chip tag into named true/false purchase restriction flags on a VisaTagDF32Dto.
 * Each byte used becomes a string of eight binary digits, with index 0 as its most significant
 * bit, and selected positions are copied into properties. Positions that are not read are skipped.
 */
using System;
using System.Linq;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public static class GetPurchaseRestrictionsFromDf32Tag
    {
        public static VisaTagDF32Dto ParseVisaTagDF32Dto(byte[] ByteTagDf32)
        {
            var visaTagDF32Dto = new VisaTagDF32Dto();
            // A length other than exactly 8, such as 7 or 9, returns the object with no flag set
            // by this method.
            if (ByteTagDf32.Length == 8)
            {
                // Example: 0xC1 becomes "11000001", so ChipBasedRestrictions, Fuel and BulkFuels
                // become true. PadLeft keeps a small byte such as 0x01 at eight digits; without it
                // "1" would land at index 0.
                var byteDf32_1 = Convert.ToString(ByteTagDf32[0], 2).PadLeft(8, '0')
                    .Select(c => c - '0').ToArray();
                visaTagDF32Dto.ChipBasedRestrictions = CheckIfTrue(byteDf32_1[0]);
                visaTagDF32Dto.Fuel = CheckIfTrue(byteDf32_1[1]);
                visaTagDF32Dto.FuelCategoryOrGasolineGrades = CheckIfTrue(byteDf32_1[2]);
                // Indexes 3 and 4 of the first byte are not read.
                visaTagDF32Dto.NegativeTransactions = CheckIfTrue(byteDf32_1[5]);
                visaTagDF32Dto.Administrative = CheckIfTrue(byteDf32_1[6]);
                visaTagDF32Dto.BulkFuels = CheckIfTrue(byteDf32_1[7]);

  
                var byteDf32_2 = Convert.ToString(ByteTagDf32[1], 2).PadLeft(8, '0')
                    .Select(c => c - '0').ToArray();
                visaTagDF32Dto.DispensedGasoline = CheckIfTrue(byteDf32_2[0]);
                visaTagDF32Dto.DispensedDiesel = CheckIfTrue(byteDf32_2[1]);
                visaTagDF32Dto.DispensedOffRoadFuels = CheckIfTrue(byteDf32_2[2]);
                visaTagDF32Dto.DispensedElectric = CheckIfTrue(byteDf32_2[3]);
                visaTagDF32Dto.DispensedCngOrLng = CheckIfTrue(byteDf32_2[4]);
                visaTagDF32Dto.DispensedKerosene = CheckIfTrue(byteDf32_2[5]);
                visaTagDF32Dto.AviationFuels = CheckIfTrue(byteDf32_2[6]);
                visaTagDF32Dto.MarineFuels = CheckIfTrue(byteDf32_2[7]);

 
                var byteDf32_3 = Convert.ToString(ByteTagDf32[2], 2).PadLeft(8, '0')
                    .Select(c => c - '0').ToArray();
                // Only indexes 0 to 4 of the third byte are used.
                visaTagDF32Dto.VehiclesProductsOrServices = CheckIfTrue(byteDf32_3[0]);
                visaTagDF32Dto.AviationProductsOrServices = CheckIfTrue(byteDf32_3[1]);
                visaTagDF32Dto.MarineProductsOrServices = CheckIfTrue(byteDf32_3[2]);
                visaTagDF32Dto.Merchandise = CheckIfTrue(byteDf32_3[3]);
                visaTagDF32Dto.StoreService = CheckIfTrue(byteDf32_3[4]);


                var byteDf32_4 = Convert.ToString(ByteTagDf32[3], 2).PadLeft(8, '0')
                    .Select(c => c - '0').ToArray();
                visaTagDF32Dto.Tobacco = CheckIfTrue(byteDf32_4[0]);
                visaTagDF32Dto.Alcohol = CheckIfTrue(byteDf32_4[1]);
                visaTagDF32Dto.Food = CheckIfTrue(byteDf32_4[2]);
                visaTagDF32Dto.Lottery = CheckIfTrue(byteDf32_4[3]);
                visaTagDF32Dto.MoneyOrder = CheckIfTrue(byteDf32_4[4]);
                visaTagDF32Dto.HealthAndBeautyCare = CheckIfTrue(byteDf32_4[5]);
                visaTagDF32Dto.GeneralPublications = CheckIfTrue(byteDf32_4[6]);
                visaTagDF32Dto.PrepaidAndBillPay = CheckIfTrue(byteDf32_4[7]);


                var byteDf32_5 = Convert.ToString(ByteTagDf32[4], 2).PadLeft(8, '0')
                    .Select(c => c - '0').ToArray();
                // Only the top bit of the fifth byte is read, and the sixth and seventh bytes are
                // skipped entirely.
                visaTagDF32Dto.Cannabinoid = CheckIfTrue(byteDf32_5[0]);


                var byteDf32_8 = Convert.ToString(ByteTagDf32[7], 2).PadLeft(8, '0')
                    .Select(c => c - '0').ToArray();
                // The gasoline grades occupy the top three bits of the eighth byte.
                visaTagDF32Dto.RegularGasoline = CheckIfTrue(byteDf32_8[0]);
                visaTagDF32Dto.PlusOrMidgradeGasoline = CheckIfTrue(byteDf32_8[1]);
                visaTagDF32Dto.SuperOrPremiumGasoline = CheckIfTrue(byteDf32_8[2]);

            }

            return visaTagDF32Dto;
        }
       
        /// <summary>
        /// The digit arrays hold only 0 or 1, so any value other than 1 reads as false.
        /// </summary>
        static bool CheckIfTrue(int value)
        {
            return value == 1;
        }

    }
}
