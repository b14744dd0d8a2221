/*
 * Returns the host status on top of the base response fields.
 */
using AutoMapper;
using TriPos.Shared.Common;
namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.HostStatusResponse))]
    public class HostStatusResponseDto : BaseResponseDto
    {
        public HostStatus HostStatus { get; set; }
    }
}
