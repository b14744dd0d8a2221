/*
 * Response to a no-card-data account update. It returns the payment account id and reference
 * number, the expiry, BIN value, card logo, account number and terminal id.
 */
namespace TriPos.Shared.Models
{
    public class UpdatePaymentAccountNoCardDataResponseDto : BaseResponseDto
    {
        public string BinValue { get; set; }

        public string CardLogo { get; set; }

        public string ExpirationYear { get; set; }

        public string ExpirationMonth { get; set; }

        public string PaymentAccountId { get; set; }

        public string PaymentAccountReferenceNumber { get; set; }

        public string TerminalId { get; set; }

        public string AccountNumber { get; set; }
    }
}
