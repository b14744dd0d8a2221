/*
 * Turns the parsed DF32 restriction flags into the list of product code categories the card
 * allows. The entry method returns null when chip-based restrictions are off. Otherwise it builds
 * one list and passes it through five helpers in a fixed order, each appending the categories
 * whose flag is set. Two helpers are gated on parent flags, so their child flags count only under
 * an enabled group, and each category is added at most once because each flag is checked once.
 * List order follows general, fuels, products and services, miscellaneous, then gasoline grades.
 */
using System.Collections.Generic;
using TriPos.Shared.Common;
using static TriPos.Pipeline.Processes.Transactions.Fleet.GetPurchaseRestrictionsFromDf32Tag;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public static class GetSupportedProdcutCodesFromVisaTagDf32
    {
        public static List<PaymentSystemProductCodeCatogery> SupportedPaymentSystemProductCodeCatogery(
            VisaTagDF32Dto visaTagDF32Dto)
        {
            // Null, not an empty list, signals that the chip-based restriction bit is clear. An
            // empty list instead means the bit is set but no category flag is, so callers must
            // tell the two apart.
            if (!visaTagDF32Dto.ChipBasedRestrictions)
                return null;

            var SupportedCatogery = new List<PaymentSystemProductCodeCatogery>();

            IsGeneralCatogeryAllowed(visaTagDF32Dto, SupportedCatogery);
            IsFuelsAllowed(visaTagDF32Dto, SupportedCatogery);
            IsProductsAndServicesAllowed(visaTagDF32Dto, SupportedCatogery);
            IsMiscellaneousAllowed(visaTagDF32Dto, SupportedCatogery);
            IsGasolineGradesAllowed(visaTagDF32Dto, SupportedCatogery);

            return SupportedCatogery;
        }

        /// <summary>
        /// These three are not gated on any group flag; each is added whenever its own flag is set.
        /// </summary>
        static void IsGeneralCatogeryAllowed(
            VisaTagDF32Dto visaTagDF32Dto, 
            List<PaymentSystemProductCodeCatogery> SupportedCatogery)
        {
            if(visaTagDF32Dto.NegativeTransactions)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.NegativeTransactions);
            if(visaTagDF32Dto.Administrative)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.Administrative);
            if (visaTagDF32Dto.BulkFuels)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.BulkFuels);
        }
        /// <summary>
        /// Every dispensed, aviation and marine fuel flag is ignored unless Fuel is set; for
        /// example Fuel false with DispensedDiesel true adds nothing.
        /// </summary>
        static void IsFuelsAllowed(
            VisaTagDF32Dto visaTagDF32Dto, 
            List<PaymentSystemProductCodeCatogery> SupportedCatogery)
        {
            if (!visaTagDF32Dto.Fuel)
                return;

            if(visaTagDF32Dto.DispensedGasoline)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.DispensedGasoline);
            if (visaTagDF32Dto.DispensedDiesel)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.DispensedDiesel);
            if (visaTagDF32Dto.DispensedOffRoadFuels)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.DispensedOffRoadFuels);
            if (visaTagDF32Dto.DispensedElectric)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.DispensedElectric);
            if (visaTagDF32Dto.DispensedCngOrLng)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.DispensedCngOrLng);
            if (visaTagDF32Dto.DispensedKerosene)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.DispensedKerosene);
            if (visaTagDF32Dto.AviationFuels)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.AviationFuels);
            if (visaTagDF32Dto.MarineFuels)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.MarineFuels);
        }

        /// <summary>
        /// No group flag gates these five categories.
        /// </summary>
        static void IsProductsAndServicesAllowed(
            VisaTagDF32Dto visaTagDF32Dto, 
            List<PaymentSystemProductCodeCatogery> SupportedCatogery)
        {
            if (visaTagDF32Dto.VehiclesProductsOrServices)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.VehiclesProductsOrServices);
            if (visaTagDF32Dto.AviationProductsOrServices)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.AviationProductsOrServices);
            if (visaTagDF32Dto.MarineProductsOrServices)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.MarineProductsOrServices);
            if (visaTagDF32Dto.Merchandise)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.Merchandise);
            if (visaTagDF32Dto.StoreService)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.StoreService);
        }

        /// <summary>
        /// These are ungated. Cannabinoid comes from the fifth DF32 byte, while the rest come from
        /// the fourth.
        /// </summary>
        static void IsMiscellaneousAllowed(
            VisaTagDF32Dto visaTagDF32Dto, 
            List<PaymentSystemProductCodeCatogery> SupportedCatogery)
        {
            if (visaTagDF32Dto.Tobacco)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.Tobacco);
            if (visaTagDF32Dto.Alcohol)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.Alcohol);
            if (visaTagDF32Dto.Food)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.Food);
            if (visaTagDF32Dto.Lottery)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.Lottery);
            if (visaTagDF32Dto.MoneyOrder)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.MoneyOrder);
            if (visaTagDF32Dto.HealthAndBeautyCare)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.HealthAndBeautyCare);
            if (visaTagDF32Dto.GeneralPublications)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.GeneralPublications);
            if (visaTagDF32Dto.PrepaidAndBillPay)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.PrepaidAndBillPay);
            if (visaTagDF32Dto.Cannabinoid)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.Cannabinoid);
        }

        /// <summary>
        /// Needs both Fuel and FuelCategoryOrGasolineGrades. With Fuel true, the grades flag false
        /// and RegularGasoline true, IsFuelsAllowed still adds the dispensed fuels, but no grade is
        /// added here.
        /// </summary>
        static void IsGasolineGradesAllowed(
            VisaTagDF32Dto visaTagDF32Dto, 
            List<PaymentSystemProductCodeCatogery> SupportedCatogery)
        {
            if(!visaTagDF32Dto.Fuel)
                return;
            if (!visaTagDF32Dto.FuelCategoryOrGasolineGrades)
                return;

            if (visaTagDF32Dto.RegularGasoline)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.RegularGasoline);
            if (visaTagDF32Dto.PlusOrMidgradeGasoline)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.PlusOrMidgradeGasoline);
            if (visaTagDF32Dto.SuperOrPremiumGasoline)
                SupportedCatogery.Add(PaymentSystemProductCodeCatogery.SuperOrPremiumGasoline);
        }
    }
}
