/*
 * Payment-system product code categories, numbered explicitly from 0 to 27 with no gaps. Because
 * each value is pinned, inserting a member does not shift the others, but changing a number
 * changes what any stored integer means.
 */
using System.Diagnostics.CodeAnalysis;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public enum PaymentSystemProductCodeCatogery
    {
        /// <summary>
        /// As the zero value, this is what an unset field of this enum type holds.
        /// </summary>
        NegativeTransactions = 0,
        Administrative = 1,
        BulkFuels = 2,
        DispensedGasoline = 3,
        DispensedDiesel = 4,
        DispensedOffRoadFuels = 5,
        DispensedElectric = 6,
        DispensedCngOrLng = 7,
        DispensedKerosene = 8,
        AviationFuels = 9,
        MarineFuels = 10,
        VehiclesProductsOrServices = 11,
        AviationProductsOrServices = 12,
        MarineProductsOrServices = 13,
        Merchandise = 14,
        StoreService = 15,
        Tobacco = 16,
        Alcohol = 17,
        Food = 18,
        Lottery = 19,
        MoneyOrder = 20,
        HealthAndBeautyCare = 21,
        GeneralPublications = 22,
        PrepaidAndBillPay = 23,
        Cannabinoid = 24,
        RegularGasoline = 25,
        PlusOrMidgradeGasoline = 26,
        SuperOrPremiumGasoline = 27
    }
}
