namespace TriPos.Shared.Models
{
	/// <summary>
	/// The DisplayResponseDto.
	/// </summary>
	public class DisplayResponseDto : BaseResponseDto
	{
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="DisplayResponseDto" /> class.
        /// </summary>
        public DisplayResponseDto()
        {
        }

        #endregion Constructors
    }
}
