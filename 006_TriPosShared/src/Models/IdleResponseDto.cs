/*
 * Has no members, so an idle response carries no data.
 */
namespace TriPos.Shared.Models
{
    public class IdleResponseDto
    {
    }
}
