/*
 * Adds nothing to BaseResponseDto; the update reply carries only base fields.
 */
namespace TriPos.Shared.Models
{
    public class TransactionUpdateResponseDto:BaseResponseDto
    {
    }
}
