/*
 * Maps each payment-system product code category to the numeric code ranges that belong to it, as
 * fixed tables built once when the class is first used. Each category holds a list of (Start, End)
 * pairs; a pair with equal ends, such as (303, 303), names a single code, and wider pairs such as
 * (900, 949) cover the codes between. Ranges are not exclusive across categories, so one code can
 * land in several lists. Callers read the table through the one public property, keyed by
 * PaymentSystemProductCodeCatogery.
 */
using System.Collections.Generic;

namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public static class PaymentSystemProductCodes
    {
        /// <summary>
        /// Returns the shared dictionary itself, not a copy, so a caller that adds, removes or
        /// edits a list changes what every later caller sees.
        /// </summary>
        public static Dictionary<PaymentSystemProductCodeCatogery, List<(int Start, int End)>> GetPaymentSystemProductCodesDictionary => PaymentSystemProductCodesDictionary;

        /// <summary>
        /// Codes 900 to 949, directly below the Administrative block of 950 to 999.
        /// </summary>
        private static readonly List<(int Start, int End)> NegativeTransactions = new List<(int Start, int End)>
        {
            (900, 949)
        };

        private static readonly List<(int Start, int End)> Administrative = new List<(int Start, int End)>
        {
            (950, 999)
        };

        /// <summary>
        /// Two entries: the single code 303, also listed under DispensedCngOrLng, and the block 600
        /// to 624, whose codes 600 to 603 also appear under DispensedDiesel, DispensedOffRoadFuels
        /// or DispensedGasoline.
        /// </summary>
        private static readonly List<(int Start, int End)> BulkFuels = new List<(int Start, int End)>
        {
            (303, 303), (600, 624)
        };

        /// <summary>
        /// Mostly low codes in four blocks, 1 to 18, 25 to 31, 36 to 44 and 64 to 66, plus single
        /// codes above 100; the grade lists at the end take most of their codes from these blocks.
        /// </summary>
        private static readonly List<(int Start, int End)> DispensedGasoline = new List<(int Start, int End)>
        {
            (1, 18),
            (25, 31),
            (36, 44),
            (64, 66),
            (128, 128),
            (301, 301),
            (321, 321),
            (323, 323),
            (330, 330),
            (603, 603)
        };

        private static readonly List<(int Start, int End)> DispensedDiesel = new List<(int Start, int End)>
        {
            (19, 21),
            (45, 63),
            (67, 70),
            (224, 224),
            (600, 602)
        };

        /// <summary>
        /// Shares codes with other lists: 30 and 31 with DispensedGasoline, 300 with
        /// DispensedKerosene, 600 with BulkFuels and DispensedDiesel, and 328 and 329 with the Plus
        /// and Super grade lists.
        /// </summary>
        private static readonly List<(int Start, int End)> DispensedOffRoadFuels = new List<(int Start, int End)>
        {
            (30, 35),
            (300, 300),
            (311, 311),
            (320, 320),
            (325, 329),
            (600, 600)
        };

        private static readonly List<(int Start, int End)> DispensedElectric = new List<(int Start, int End)>
        {
             (308, 310)
        };

        private static readonly List<(int Start, int End)> DispensedCngOrLng = new List<(int Start, int End)>
        {
            (22, 24),
            (303, 303),
            (331, 332)
        };

        private static readonly List<(int Start, int End)> DispensedKerosene = new List<(int Start, int End)>
        {
            (300, 300),
            (302, 302),
            (305, 306)
        };

        private static readonly List<(int Start, int End)> AviationFuels = new List<(int Start, int End)>
        {
            (150, 174)
        };

        private static readonly List<(int Start, int End)> MarineFuels = new List<(int Start, int End)>
        {
            (225, 249)
        };

        private static readonly List<(int Start, int End)> VehiclesProductsOrServices = new List<(int Start, int End)>
        {
            (100, 149), (650, 699)
        };

        /// <summary>
        /// The block 175 to 224 ends on 224, which DispensedDiesel also lists as a single code.
        /// </summary>
        private static readonly List<(int Start, int End)> AviationProductsOrServices = new List<(int Start, int End)>
        {
            (175, 224)
        };

        private static readonly List<(int Start, int End)> MarineProductsOrServices = new List<(int Start, int End)>
        {
            (250, 299)
        };

        private static readonly List<(int Start, int End)> Merchandise = new List<(int Start, int End)>
        {
            (400, 409)
        };

        private static readonly List<(int Start, int End)> StoreService = new List<(int Start, int End)>
        {
            (530, 539)
        };

        private static readonly List<(int Start, int End)> Tobacco = new List<(int Start, int End)>
        {
            (410, 419)
        };

        private static readonly List<(int Start, int End)> Alcohol = new List<(int Start, int End)>
        {
             (480, 489)
        };

        /// <summary>
        /// Food takes two ranges on either side of Alcohol, so code 485 falls in Alcohol (480, 489)
        /// while 479 and 490 are Food; the lists from Merchandise to PrepaidAndBillPay split 400 to
        /// 590 into blocks like these.
        /// </summary>
        private static readonly List<(int Start, int End)> Food = new List<(int Start, int End)>
        {
            (420, 479), (490, 509)
        };

        private static readonly List<(int Start, int End)> Lottery = new List<(int Start, int End)>
        {
            (510, 519)
        };
        private static readonly List<(int Start, int End)> MoneyOrder = new List<(int Start, int End)>
        {
            (520, 529)
        };

        private static readonly List<(int Start, int End)> HealthAndBeautyCare = new List<(int Start, int End)>
        {
            (540, 549)
        };

        private static readonly List<(int Start, int End)> GeneralPublications = new List<(int Start, int End)>
        {
            (550, 559)
        };

        private static readonly List<(int Start, int End)> PrepaidAndBillPay = new List<(int Start, int End)>
        {
            (560, 590)
        };

        private static readonly List<(int Start, int End)> Cannabinoid = new List<(int Start, int End)>
        {
             (700, 719)
        };

        /// <summary>
        /// Single-code entries only; code 9, for example, matches here and also DispensedGasoline
        /// through (1, 18).
        /// </summary>
        private static readonly List<(int Start, int End)> RegularGasoline = new List<(int Start, int End)>
        {
            (1, 1),
            (6, 6),
            (9, 9),
            (11, 11),
            (14, 14),
            (16, 16),
            (27, 27),
            (38, 38),
            (42, 42),
            (64, 64)
        };

        /// <summary>
        /// Includes 328, which lies outside every DispensedGasoline range and inside
        /// DispensedOffRoadFuels (325, 329); 329 in the Super list sits the same way.
        /// </summary>
        private static readonly List<(int Start, int End)> PlusOrMidgradeGasoline = new List<(int Start, int End)>
        {
            (2, 2),
            (4, 4),
            (7, 7),
            (10, 10),
            (12, 12),
            (15, 15),
            (17, 17),
            (28, 28),
            (37, 37),
            (39, 39),
            (43, 43),
            (65, 65),
            (328, 328)
        };

        private static readonly List<(int Start, int End)> SuperOrPremiumGasoline = new List<(int Start, int End)>
        {
            (3, 3),
            (5, 5),
            (8, 8),
            (13, 13),
            (18, 18),
            (29, 29),
            (38, 38),
            (40, 40),
            (44, 44),
            (66, 66),
            (329, 329)
        };

        /// <summary>
        /// Static field initializers run in the order written, so this table must stay below the
        /// lists it refers to; placed above them it would store null for each. Each category may
        /// appear only once, since a repeated key in this initializer throws when the type is first
        /// used.
        /// </summary>
        private static readonly Dictionary<PaymentSystemProductCodeCatogery, List<(int Start, int End)>> PaymentSystemProductCodesDictionary = new Dictionary<PaymentSystemProductCodeCatogery, List<(int Start, int End)>>
        {
            { PaymentSystemProductCodeCatogery.NegativeTransactions, NegativeTransactions },
            { PaymentSystemProductCodeCatogery.Administrative, Administrative },
            { PaymentSystemProductCodeCatogery.BulkFuels, BulkFuels },
            { PaymentSystemProductCodeCatogery.DispensedGasoline, DispensedGasoline },
            { PaymentSystemProductCodeCatogery.DispensedDiesel, DispensedDiesel },
            { PaymentSystemProductCodeCatogery.DispensedOffRoadFuels, DispensedOffRoadFuels },
            { PaymentSystemProductCodeCatogery.DispensedElectric, DispensedElectric },
            { PaymentSystemProductCodeCatogery.DispensedCngOrLng, DispensedCngOrLng },
            { PaymentSystemProductCodeCatogery.DispensedKerosene, DispensedKerosene },
            { PaymentSystemProductCodeCatogery.AviationFuels, AviationFuels },
            { PaymentSystemProductCodeCatogery.MarineFuels, MarineFuels },
            { PaymentSystemProductCodeCatogery.VehiclesProductsOrServices, VehiclesProductsOrServices },
            { PaymentSystemProductCodeCatogery.AviationProductsOrServices, AviationProductsOrServices },
            { PaymentSystemProductCodeCatogery.MarineProductsOrServices, MarineProductsOrServices },
            { PaymentSystemProductCodeCatogery.Merchandise, Merchandise },
            { PaymentSystemProductCodeCatogery.StoreService, StoreService },
            { PaymentSystemProductCodeCatogery.Tobacco, Tobacco },
            { PaymentSystemProductCodeCatogery.Alcohol, Alcohol },
            { PaymentSystemProductCodeCatogery.Food, Food },
            { PaymentSystemProductCodeCatogery.Lottery, Lottery },
            { PaymentSystemProductCodeCatogery.MoneyOrder, MoneyOrder },
            { PaymentSystemProductCodeCatogery.HealthAndBeautyCare, HealthAndBeautyCare },
            { PaymentSystemProductCodeCatogery.GeneralPublications, GeneralPublications },
            { PaymentSystemProductCodeCatogery.PrepaidAndBillPay, PrepaidAndBillPay },
            { PaymentSystemProductCodeCatogery.Cannabinoid, Cannabinoid },
            { PaymentSystemProductCodeCatogery.RegularGasoline, RegularGasoline },
            { PaymentSystemProductCodeCatogery.PlusOrMidgradeGasoline, PlusOrMidgradeGasoline },
            { PaymentSystemProductCodeCatogery.SuperOrPremiumGasoline, SuperOrPremiumGasoline },
        };
    }
}
