/*
 * Requests the host status; it adds no fields to the base request.
 */
namespace TriPos.Shared.Models
{
	public class HostStatusRequestDto : RequestBaseDto
	{
	}
}
