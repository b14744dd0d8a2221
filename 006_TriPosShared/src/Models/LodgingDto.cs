/*
 * Holds lodging details: guest name, agreement number, check-in and check-out dates, room amount,
 * no-show flag and duration. It also holds property, program and charge-type codes and a
 * collection of extra charges.
 */
using System;
using System.Collections.ObjectModel;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Represents Lodging Data.
    /// </summary>
    public class LodgingDto
    {    /// <summary>
         /// Initializes a new instance of <see cref="LodgingDto"/> class.
         /// </summary>
        public LodgingDto()
        {
            // Starts as an empty collection so callers can add extra charges without a null check;
            // the setter can still replace it.
            ExtraChargesDetail = new Collection<LodgingExtraChargesDetailDto>();
        }

        public string CustomerName { get; set; }
        public string AgreementNumber { get; set; }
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
