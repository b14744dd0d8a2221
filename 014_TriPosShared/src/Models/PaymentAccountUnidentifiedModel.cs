/*
 * Deletes a stored payment account by its id. The response echoes that id with the terminal that
 * handled it.
 */
using ServiceStack.DataAnnotations;
using ServiceStack;
using TriPos.Shared.Models;

namespace TriPos.Shared.Models
{
    public class DeletePaymentAccountRequestDto : RequestBaseDto
    {
        public string PaymentAccountId { get; set; }

        public DeletePaymentAccountRequestDto()
        {
        }
    }
    public class DeletePaymentAccountResponseDto : BaseResponseDto
    {
        public string PaymentAccountId { get; set; }

        public string TerminalId { get; set; }

    }
}
