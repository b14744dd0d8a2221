/*
 * Extends the token request with the ID of an existing transaction.
 */
namespace TriPos.Shared.Models
{
    public class CreateTokenWithTransIdRequestDto : CreateTokenRequestDto
    {
        public string TransactionId { get; set; }
    }
}
