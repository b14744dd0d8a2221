/*
 * Returns the entered text and the action the cardholder took.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
	public class InputResponseDto : BaseResponseDto
	{
		public string InputText { get; set; }
		public CardholderAction CardholderAction { get; set; }
	}
}
