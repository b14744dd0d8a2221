/*
 * Enhanced transaction data: commodity code, discount, ship-from and destination postal codes,
 * destination country and order date. It holds LineItemCount alongside a single LineItemDetail.
 */
using System;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public interface IEnhancedDataDto
    {
        string SummaryCommodityCode { get; set; }

        decimal DiscountAmount { get; set; }

        string DestinationZIPCode { get; set; }

        string ShipFromZIPCode { get; set; }

        CountryCode DestinationCountryCode { get; set; }

        DateTime OrderDate { get; set; }

        int LineItemCount { get; set; }

        LineItemDetailDto LineItemDetail { get; set; }
    }
}
