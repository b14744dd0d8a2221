using System.Collections.Generic;

namespace TriPos.Shared.Models
{
    public class LineItemDetailDto
    {
        /// <summary>
        /// Nothing here creates this list, so it may be null.
        /// </summary>
        public List<LineItemDto> FleetLineItems { get; set; }
    }

    /// <summary>
    /// Amounts are described as two-decimal values, but nothing here rounds them.
    /// ExtendedItemAmount is not computed from Quantity and UnitCost: 2.50 × 3.10 = 7.75 has to be
    /// set by the caller. The 18-character limit on AlternateTaxIdentifier and the rates held as
    /// strings are the caller's responsibility.
    /// </summary>
    public class LineItemDto
    {
        /// <summary>
        /// A commodity code assosiated with the line item.
        /// </summary>
        public string ItemCommodityCode { get; set; }

        /// <summary>
        /// Name of the line item
        /// </summary>
        public string ItemDescription { get; set; }

        /// <summary>
        /// product-code associated with the line item (SKU, UPC, etc)
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Quantity (volume, measure) of product for the line item, to two decimals
        /// </summary>
        public decimal Quantity { get; set; }

        /// <summary>
        /// Indicates the unit-of-measure associated with the Quantity field
        /// </summary>
        public string UnitOfMeasure { get; set; }

        /// <summary>
        /// Cost per unit, to two decimals.
        /// </summary>
        public decimal UnitCost { get; set; }

        /// <summary>
        /// Line item tax (vat) amount, to two decimals.
        /// </summary>
        public decimal LineItemVATAmount { get; set; }

        /// <summary>
        /// Line item rate of tax applied, actual rate, to two decimals (no percentage symbol)
        /// </summary>
        public string LineItemVATRate { get; set; }

        /// <summary>
        /// Line item discount amount, to two decimals.
        /// </summary>
        public decimal LineItemDiscountAmount { get; set; }

        /// <summary>
        /// Line item total amount in Purchase Currency, to two decimals.
        /// </summary>
        public decimal LineItemTotalAmount { get; set; }        
        
        /// <summary>
        /// Limit to 18 characters
        /// </summary>
        public string AlternateTaxIdentifier { get; set; }

        /// <summary>
        /// VAT type
        /// </summary>
        public string VATType { get; set; }
        
        /// <summary>
        /// Y = Discounted amount, N = Gross amount
        /// </summary>
        public FleetDiscountCodeDto DiscountCode { get; set; }
        
        /// <summary>
        /// Y = Net | N = Gross
        /// </summary>
        public FleetNetGrossCodeDto NetGrossCode { get; set; }
        
        /// <summary>
        /// Quantity * UnitCost, to two decimals
        /// </summary>
        public decimal ExtendedItemAmount { get; set; }
        
        /// <summary>
        /// D = Debit | C = Credit
        /// </summary>
        public FleetDebitCreditCodeDto DebitCreditCode { get; set; }
        
        /// <summary>
        /// Discount rate applied, actual percentage, to two decimals (no percentage symbol)
        /// </summary>
        public string ItemDiscountRate { get; set; }
    }
}
