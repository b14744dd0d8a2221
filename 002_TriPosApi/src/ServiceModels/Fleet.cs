/*
 * Fleet defines the Level III fleet data a client submits, as strings, nullable numbers and enums,
 * and converts it into the shared FleetDto. Fleet holds the summary fields and a
 * FleetLineItemDetail wrapper whose list holds the FleetLineItem entries. ToDto walks that
 * structure, parsing strings with the invariant culture and casting the nullable values. The
 * validation helpers check the line-item count against the list size, the unit-of-measure letters
 * and the line-total arithmetic. ToDto calls none of them and assumes every required value is
 * present and well formed.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Amounts, dates and counts are kept as strings sized by the Parameters attributes and are
    /// only parsed in ToDto, so bad text fails there rather than during deserialization.
    /// </summary>
    [DataContract(Name = "fleet")]
    public class Fleet
    {
        [DataMember(Name = "summaryCommodityCode", IsRequired = true)]
        [Description("International description code of overall goods or services.")]
        [Parameters(Max = "4", DefaultParam = "")]
        public string SummaryCommodityCode { get; set; }

        /// <summary>
        /// ToDto parses this with decimal.Parse and the invariant culture, so "0.00" or "12.50"
        /// work, while null throws ArgumentNullException and empty text throws FormatException.
        /// </summary>
        [DataMember(Name = "discountAmount", IsRequired = true)]
        [Description("Discount amount applied to the line item total.  This field should be 0.00 if the unit cost reflects a discount price or if no line item discount applies.")]
        [Parameters(Max = "12", DefaultParam = "0.00")]
        public string DiscountAmount { get; set; }

        [DataMember(Name = "destinationZipCode", IsRequired = true)]
        [Description("Postal/Zip Code of the address to where the purchased goods are being shipped. Recommend using merchant zip code for card-present.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string DestinationZipCode { get; set; }

        /// <summary>
        /// The wire name is "shipfromZipCode", with a lowercase "from"; the value is copied
        /// unchanged into ShipFromZIPCode.
        /// </summary>
        [DataMember(Name = "shipfromZipCode", IsRequired = true)]
        [Description("Postal/Zip Code of the address to where the purchased goods are being shipped. Recommend using merchant zip code for card-present.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string ShipFromZipCode { get; set; }

        [DataMember(Name = "destinationCountryCode", IsRequired = true)]
        [Description("Country code where goods are being shipped.")]
        [ApiAllowableValues("CountryCode", typeof(Shared.Common.CountryCode))]
        [Parameters(Max = "3", DefaultParam = "")]
        public Shared.Common.CountryCode DestinationCountryCode { get; set; }

        /// <summary>
        /// ToDto uses ParseExact with "yyyyMMdd", so only an eight-digit year-month-day string is
        /// accepted; separators or a short value throw FormatException.
        /// </summary>
        [DataMember(Name = "orderDate", IsRequired = true)]
        [Description("Purchase order date.  YYYYMMDD")]
        [Parameters(Max = "8", DefaultParam = "")]
        public string OrderDate { get; set; }

        /// <summary>
        /// This is parsed with int.Parse in ToDto and compared with the actual list size by
        /// ValidateLineItemCount, so the string must be purely numeric.
        /// </summary>
        [DataMember(Name = "lineItemCount", IsRequired = true)]
        [Description("Number of line items included in transaction. Fleet supports 1 to 7 line items.")]
        [Parameters(Max = "3", DefaultParam = "")]
        public string LineItemCount { get; set; }

        [DataMember(Name = "lineItemDetail", IsRequired = true)]
        [Description("LineItemDetail includes the required Level III LineItem fields to be submitted.")]
        [Parameters(Max = "", DefaultParam = "")]
        public FleetLineItemDetail LineItemDetail { get; set; }

        /// <summary>
        /// Builds the DTO in two phases: the initializer fills the scalar fields and a placeholder
        /// detail object, then the block below fills the line items. Whenever LineItemDetail is
        /// present its FleetLineItems must be non-null, because Count is read in the initializer.
        /// </summary>
        public virtual Shared.Models.FleetDto ToDto()
        {
            // Every parse here runs before anything is returned, so one malformed string aborts
            // the whole conversion with an exception and no partial DTO escapes.
            var fleet = new Shared.Models.FleetDto()
            {
                FleetEnhancedData = new Shared.Models.EnhancedDataDto()
                {
                    SummaryCommodityCode = SummaryCommodityCode,
                    DiscountAmount = decimal.Parse(DiscountAmount, System.Globalization.CultureInfo.InvariantCulture),
                    DestinationZIPCode = DestinationZipCode,
                    ShipFromZIPCode = ShipFromZipCode,
                    DestinationCountryCode = DestinationCountryCode,
                    OrderDate = System.DateTime.ParseExact(OrderDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
                    LineItemCount = int.Parse(LineItemCount),
                    LineItemDetail = LineItemDetail == null
                        ? null
                        : new Shared.Models.LineItemDetailDto()
                        {
                            FleetLineItems = LineItemDetail.FleetLineItems.Count > 0 ? new System.Collections.Generic.List<Shared.Models.LineItemDto>() : null
                        }
                },
            };

            // This replaces the placeholder list with the projected items. For two input items it
            // yields two LineItemDto in the same order. For an empty list the null set above is
            // overwritten with an empty list, so a present detail always ends up with a non-null
            // list.
            if (LineItemDetail != null)
            {
                // Each nullable decimal is cast with (decimal) and each enum read through .Value,
                // so a missing quantity, cost, discount, total or code throws
                // InvalidOperationException, and a null UnitOfMeasure throws on ToUpper. The enum
                // casts go through the numeric value, so the API and DTO enums must share
                // underlying values. The rate strings, such as "1042" for 10.42%, pass through
                // unchanged.
                fleet.FleetEnhancedData.LineItemDetail.FleetLineItems = LineItemDetail.FleetLineItems.Select(x => new Shared.Models.LineItemDto()
                {
                    ItemCommodityCode = x.ItemCommodityCode,
                    ItemDescription = x.ItemDescription,
                    ProductCode = x.ProductCode,
                    Quantity = (decimal)x.Quantity,
                    UnitOfMeasure = x.UnitOfMeasure.ToUpper(),
                    UnitCost = (decimal)x.UnitCost,
                    LineItemVATAmount = decimal.Parse(x.LineItemVatAmount, System.Globalization.CultureInfo.InvariantCulture),
                    LineItemVATRate = x.LineItemVatRate,
                    LineItemDiscountAmount = (decimal)x.LineItemDiscountAmount,
                    LineItemTotalAmount = (decimal)x.LineItemTotalAmount,
                    AlternateTaxIdentifier = x.AlternateTaxIdentifier,
                    VATType = x.VatType,
                    DiscountCode = (Shared.Models.FleetDiscountCodeDto)x.DiscountCode.Value,
                    NetGrossCode = (Shared.Models.FleetNetGrossCodeDto)x.NetGrossCode.Value,
                    ExtendedItemAmount = decimal.Parse(x.ExtendedItemAmount, System.Globalization.CultureInfo.InvariantCulture),
                    DebitCreditCode = (Shared.Models.FleetDebitCreditCodeDto)x.DebitCreditCode.Value,
                    ItemDiscountRate = x.ItemDiscountRate
                }).ToList();
            }

            return fleet;
        }

        /// <summary>
        /// true if LineItemCount would be correct after submitting
        /// </summary>
        public bool ValidateLineItemCount()
        {
            // Returns true only when the list exists, the count text is non-blank and parses to
            // the list size. For example, "2" with two items is true and "3" is false. A null
            // LineItemDetail throws NullReferenceException, and non-numeric text makes int.Parse
            // throw FormatException instead of returning false.
            return ((LineItemDetail.FleetLineItems != null) && (!string.IsNullOrWhiteSpace(LineItemCount)) && (int.Parse(LineItemCount) == LineItemDetail.FleetLineItems.Count));
        }
    }

    /// <summary>
    /// One Level III line item. The numeric and code fields are nullable so an absent value can be
    /// told apart from zero, but ToDto requires all of them to be set.
    /// </summary>
    [DataContract(Name = "lineItem")]
    public class FleetLineItem
    {
        [DataMember(Name = "itemCommodityCode", IsRequired = true)]
        [Description("International description code of the individual good or service being supplied.  Recommend using numeric NACS code.")]
        [Parameters(Max = "12", DefaultParam = "")]
        public string ItemCommodityCode { get; set; }

        [DataMember(Name = "itemDescription", IsRequired = true)]
        [Description("Item Description.")]
        [Parameters(Max = "35", DefaultParam = "")]
        public string ItemDescription { get; set; }

        [DataMember(Name = "productCode", IsRequired = true)]
        [Description("Numeric NACS code.")]
        [Parameters(Max = "3", DefaultParam = "")]
        public string ProductCode { get; set; }

        [DataMember(Name = "quantity", IsRequired = true)]
        [Description("Quantity of the item.  NNNNN.DDD")]
        [Parameters(Max = "8", DefaultParam = "")]
        public decimal? Quantity { get; set; }

        [DataMember(Name = "unitOfMeasure", IsRequired = true)]
        [Description("Code for units of measurement.")]
        [Parameters(Max = "1", DefaultParam = "")]
        public string UnitOfMeasure { get; set; }

        [DataMember(Name = "unitCost", IsRequired = true)]
        [Description("Unit cost of the item.  DDDDD.CC")]
        [Parameters(Max = "8", DefaultParam = "")]
        public decimal? UnitCost { get; set; }

        [DataMember(Name = "lineItemVatAmount", IsRequired = true)]
        [Description("Amount of any sales or value added taxes associated with the item.  Recommend 0.00.  DDDDDDDDD.CC")]
        [Parameters(Max = "12", DefaultParam = "")]
        public string LineItemVatAmount { get; set; }

        /// <summary>
        /// Unlike the amount strings, this rate is never parsed and reaches the DTO exactly as
        /// submitted.
        /// </summary>
        [DataMember(Name = "lineItemVatRate", IsRequired = true)]
        [Description("Tax rate used to calculate LineItemVATAmount.  Submitted as a percentage.  Two-digit implied string.  Recommend 0.  For example, if 10.42%, submit 1042")]
        [Parameters(Max = "4", DefaultParam = "")]
        public string LineItemVatRate { get; set; }

        [DataMember(Name = "lineItemDiscountAmount", IsRequired = true)]
        [Description("Discount amount applied to the line item.  This field should be 0.00 if the unit cost reflects a discount price or if no line item discount applies.  DDDDDDDDD.CC")]
        [Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal? LineItemDiscountAmount { get; set; }

        /// <summary>
        /// ValidateLineItemTotalAmount checks this value against UnitCost, Quantity and
        /// LineItemDiscountAmount.
        /// </summary>
        [DataMember(Name = "lineItemTotalAmount", IsRequired = true)]
        [Description("Total full amount associated with the line item (UnitCost * Quantity) - LineItemDiscountAmount for that item. DDDDDDDDD.CC")]
        [Parameters(Max = "12", DefaultParam = "")]
        public decimal? LineItemTotalAmount { get; set; }

        [DataMember(Name = "alternateTaxIdentifier", IsRequired = false)]
        [Description("Tax identification number of the merchant reporting the alternate tax amount.  Not applicable for US merchants. (tag must be present, but can be empty)")]
        [Parameters(Max = "15", DefaultParam = "")]
        public string AlternateTaxIdentifier { get; set; }

        [DataMember(Name = "vatType", IsRequired = false)]
        [Description("Type of value added taxes being used. Not applicable for US merchants. (tag must be present, but can be empty)")]
        [Parameters(Max = "4", DefaultParam = "")]
        public string VatType { get; set; }

        /// <summary>
        /// ToDto reads .Value and casts the number, so a null code throws there.
        /// </summary>
        [DataMember(Name = "discountCode", IsRequired = true)]
        [Description("Indicates whether discount was applied to the purchase price of the item.  Recommend 0.")]
        [ApiAllowableValues("FleetDiscountCode", typeof(FleetDiscountCode))]
        [Parameters(Max = "32", DefaultParam = "")]
        public FleetDiscountCode? DiscountCode { get; set; }

        [DataMember(Name = "netGrossCode", IsRequired = true)]
        [Description("Indicates whether extended item amount included the tax.  Recommend 0.")]
        [ApiAllowableValues("FleetNetGrossCode", typeof(FleetNetGrossCode))]
        [Parameters(Max = "32", DefaultParam = "")]
        public FleetNetGrossCode? NetGrossCode { get; set; }

        [DataMember(Name = "extendedItemAmount", IsRequired = true)]
        [Description("Amount of the item (unit price multiplied by quantity only).  DDDDDDDDD.CC")]
        [Parameters(Max = "12", DefaultParam = "")]
        public string ExtendedItemAmount { get; set; }

        [DataMember(Name = "debitCreditCode", IsRequired = true)]
        [Description("Indicates whether extendedItemAmount is a Credit (taking away from the total amount of the sale) or Debit (adding to the total amount of the sale).  Recommend 0")]
        [ApiAllowableValues("FleetDebitCreditCode", typeof(FleetDebitCreditCode))]
        [Parameters(Max = "32", DefaultParam = "")]
        public FleetDebitCreditCode? DebitCreditCode { get; set; }

        [DataMember(Name = "itemDiscountRate", IsRequired = true)]
        [Description("Discount rate for the line item.  Submitted as a percentage.  Two-digit implied string.  Recommend 0.  For example, if 10.42%, submit 1042")]
        [Parameters(Max = "5", DefaultParam = "")]
        public string ItemDiscountRate { get; set; }

        /// <summary>
        /// true if UnitOfMeasure is a valid UnitOfMeasureCode value
        /// </summary>
        public bool ValidateUnitOfMeasure()
        {
            // Accepts one of the nine letters C, G, K, L, O, P, Q, U or Z in either case, so "g"
            // passes, matching the uppercasing in ToDto. Null, whitespace or longer text such as
            // "GL" returns false.
            return ((!string.IsNullOrWhiteSpace(UnitOfMeasure)) && ((UnitOfMeasure.ToUpper().Equals("C")) || (UnitOfMeasure.ToUpper().Equals("G")) || (UnitOfMeasure.ToUpper().Equals("K")) || (UnitOfMeasure.ToUpper().Equals("L")) || (UnitOfMeasure.ToUpper().Equals("O")) || (UnitOfMeasure.ToUpper().Equals("P")) || (UnitOfMeasure.ToUpper().Equals("Q")) || (UnitOfMeasure.ToUpper().Equals("U")) || (UnitOfMeasure.ToUpper().Equals("Z"))));
        }

        public bool ValidateLineItemTotalAmount()
        {
            // Uses exact decimal equality with no rounding tolerance. For example, a cost of 2.50
            // times a quantity of 3, minus a discount of 0.50, gives 7.00, and only a total equal
            // to 7 passes; decimal equality ignores trailing zeros. With lifted nullable
            // arithmetic, any null operand makes the right side null, so the result is false if
            // the total is set and true only if the total is also null.
            return (LineItemTotalAmount == ((UnitCost * Quantity) - LineItemDiscountAmount));
        }
    }

    [DataContract(Name = "lineItemDetail")]
    public class FleetLineItemDetail
    {
        /// <summary>
        /// Serialized under "lineItem". ToDto reads this list's Count whenever the wrapper is
        /// present, so the list must not be null.
        /// </summary>
        [DataMember(Name = "lineItem", IsRequired = true)]
        [Description("lineItem that required Level III LineItem fields to be submitted.")]
        [Parameters(Max = "", DefaultParam = "")]
        public System.Collections.Generic.List<FleetLineItem> FleetLineItems { get; set; }
    }
}
