using System.Linq;
using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Answer to a pin pad selection request.
    /// </summary>
    public class SelectionResponseDto : BaseResponseDto
    {
        /// <summary>
        /// The option index chosen from a given PIN Pad Selection Request
        /// </summary>
        public int SelectionIndex { get; set; }
    }

}
