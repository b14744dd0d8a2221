/*
 * Holds lodging stay details for a transaction: guest, agreement, dates, room amount, program
 * codes and extra charges.
 */
using System;
using System.Collections.ObjectModel;

namespace TriPos.Shared.Models
{
    public class LodgingDto
    {
        /// <summary>
        /// ExtraChargesDetail starts as an empty collection, so callers can add entries without a
        /// null check.
        /// </summary>
        public LodgingDto()
        {
            ExtraChargesDetail = new Collection<LodgingExtraChargesDetailDto>();
        }

        public string CustomerName { get; set; }
        public string AgreementNumber { get; set; }
        /// <summary>
        /// The two dates are non-nullable, so an unset value reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime CheckInDate { get; set; }
        public DateTime CheckOutDate { get; set; }
        public decimal RoomAmount { get; set; }
        public bool NoShow { get; set; }
        public int Duration { get; set; }
        public Collection<LodgingExtraChargesDetailDto> ExtraChargesDetail { get; set; }
        public LodgingPrestigiousPropertyCodeDto PrestigiousPropertyCode { get; set; }
        public LodgingSpecialProgramCodeDto SpecialProgramCode { get; set; }
        public LodgingChargeTypeDto ChargeType { get; set; }
    }
}
