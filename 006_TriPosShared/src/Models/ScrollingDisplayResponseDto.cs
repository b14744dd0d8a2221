/*
 * Response to a scrolling display request, with only the base fields.
 */
using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    public class ScrollingDisplayResponseDto : BaseResponseDto
    {

    }
}
