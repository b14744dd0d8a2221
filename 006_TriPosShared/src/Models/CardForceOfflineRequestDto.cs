/*
 * Carries a force-offline card request. The caller fills in the card, amount and approval number.
 * The constructor fixes the payment type to Credit, starts the cardholder-present code at Unknown
 * and leaves the configuration null. ToJson serializes the whole object with Newtonsoft.Json.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
	public class CardForceOfflineRequestDto : RequestBaseDto
	{
		public CardForceOfflineRequestDto()
		{
			Configuration = null;
			CardHolderPresentCode = CardHolderPresentCodeDto.Unknown;
            PaymentType = PaymentType.Credit;
        }
		public string ApprovalNumber { get; set; }
		public CardData CardData { get; set; }
		public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
		public string ClerkNumber { get; set; }
		public TransactionIdRequestConfigurationDto Configuration { get; set; }
		public string ExpirationMonth { get; set; }
		public string ExpirationYear { get; set; }
		/// <summary>
		/// Only code inside this class can set this, and the constructor sets it to Credit.
		/// </summary>
		public PaymentType PaymentType { get; private set; }
		public string ReferenceNumber { get; set; }
		public string ShiftId { get; set; }
		public string TicketNumber { get; set; }
		public decimal TotalAmount { get; set; }
		public string TruncatedCardNumber { get; set; }

		public string ToJson()
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(this);
		}
	}
}
