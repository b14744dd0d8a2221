/*
 * Supplies the IEnhancedDataDto values: commodity code, discount, ship-from and destination ZIP
 * codes, destination country, order date, and a line-item count with the line-item detail.
 */
using System;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class EnhancedDataDto : IEnhancedDataDto
    {
        public string SummaryCommodityCode { get; set; }

        public decimal DiscountAmount { get; set; }

        public string DestinationZIPCode { get; set; }

        public string ShipFromZIPCode { get; set; }

        public CountryCode DestinationCountryCode { get; set; }

        public DateTime OrderDate { get; set; }

        public int LineItemCount { get; set; }

        public LineItemDetailDto LineItemDetail { get; set; }
    }
}
