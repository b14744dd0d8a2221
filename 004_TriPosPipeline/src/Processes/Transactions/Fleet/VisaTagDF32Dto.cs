/*
 * Carries one true-or-false flag per product code category, named to match the categories in
 * PaymentSystemProductCodes, plus three broader flags at the top; it has no logic, so what each
 * flag means depends on the code that fills it.
 */
namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public class VisaTagDF32Dto
    {
        /// <summary>
        /// These first three flags have no matching key in the PaymentSystemProductCodes table;
        /// every flag from NegativeTransactions down does.
        /// </summary>
        public bool ChipBasedRestrictions { get; set; }
        public bool Fuel { get; set; }
        public bool FuelCategoryOrGasolineGrades { get; set; }
        public bool NegativeTransactions { get; set; }
        public bool Administrative { get; set; }
        public bool BulkFuels { get; set; }
        public bool DispensedGasoline { get; set; }
        public bool DispensedDiesel { get; set; }
        public bool DispensedOffRoadFuels { get; set; }
        public bool DispensedElectric { get; set; }
        public bool DispensedCngOrLng { get; set; }
        public bool DispensedKerosene { get; set; }
        public bool AviationFuels { get; set; }
        public bool MarineFuels { get; set; }
        public bool VehiclesProductsOrServices { get; set; }
        public bool AviationProductsOrServices { get; set; }
        public bool MarineProductsOrServices { get; set; }
        public bool Merchandise { get; set; }
        public bool StoreService { get; set; }
        public bool Tobacco { get; set; }
        public bool Alcohol { get; set; }
        public bool Food { get; set; }
        public bool Lottery { get; set; }
        public bool MoneyOrder { get; set; }
        public bool HealthAndBeautyCare { get; set; }
        public bool GeneralPublications { get; set; }
        public bool PrepaidAndBillPay { get; set; }
        public bool Cannabinoid { get; set; }
        /// <summary>
        /// These three match the grade lists, whose codes mostly also lie in DispensedGasoline;
        /// e.g. code 1 is in RegularGasoline and in (1, 18).
        /// </summary>
        public bool RegularGasoline { get; set; }
        public bool PlusOrMidgradeGasoline { get; set; }
        public bool SuperOrPremiumGasoline { get; set; }
    }
}
