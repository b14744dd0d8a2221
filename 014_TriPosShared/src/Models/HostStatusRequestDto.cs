/*
 * Asks for host status, tagged as mapped to the client API HostStatusRequest type.
 */
using AutoMapper;

using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.HostStatusRequest))]
    public class HostStatusRequestDto : RequestBaseDto
    {
    }
}
