/*
 * Holds whether dynamic currency conversion is enabled, its value string and a prompt flag.
 */
namespace TriPos.Shared.Models
{
	public class DynamicCurrencyDto
	{
		public bool IsDynamicCurrencyConversionEnabled { get; set; }
        public string DynamicCurrencyConversion { get; set; }
		public bool Prompt { get; set; }
	}
}
