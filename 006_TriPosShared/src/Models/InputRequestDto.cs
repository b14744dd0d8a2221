/*
 * Asks for cardholder input by prompt type, optional format and processor.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
	public class InputRequestDto : RequestBaseDto
	{
		public InputPromptType PromptType { get; set; }
		public InputFormatType? FormatType { get; set; }
		public ProcessorName Processor { get; set; }
	}
}
