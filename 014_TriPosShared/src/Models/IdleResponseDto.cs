/*
 * Holds the reply to an idle request; it has no fields.
 */
namespace TriPos.Shared.Models
{
    public class IdleResponseDto
    {
    }
}
