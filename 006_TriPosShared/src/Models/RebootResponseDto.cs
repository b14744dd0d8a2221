 
/*
 * Response to a reboot request, with only the inherited base fields.
 */
namespace TriPos.Shared.Models
{
    public class RebootResponseDto : BaseResponseDto
    {

    }
}
