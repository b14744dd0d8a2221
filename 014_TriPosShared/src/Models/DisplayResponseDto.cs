/*
 * Holds a display response; it adds no fields of its own to BaseResponseDto.
 */
using AutoMapper;

using TriPos.Shared.Models;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.DisplayResponse))]
    public class DisplayResponseDto : BaseResponseDto
    {
    }
}
