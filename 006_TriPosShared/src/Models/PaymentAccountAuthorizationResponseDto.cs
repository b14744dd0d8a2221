/*
 * Reuses the sale response unchanged as the authorization response.
 */
namespace TriPos.Shared.Models
{
    public class PaymentAccountAuthorizationResponseDto : PaymentAccountSaleResponseDto
    {
    }
}
