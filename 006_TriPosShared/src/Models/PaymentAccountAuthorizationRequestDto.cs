/*
 * Reuses every sale-request field for an authorization, adding nothing.
 */
namespace TriPos.Shared.Models
{
    public class PaymentAccountAuthorizationRequestDto : PaymentAccountSaleRequestDto
    {
    }
}
