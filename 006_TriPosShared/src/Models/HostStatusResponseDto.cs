/*
 * Returns the host status as the shared HostStatus value.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
	public class HostStatusResponseDto : BaseResponseDto
	{
		public HostStatus HostStatus { get; set; }
	}
}
