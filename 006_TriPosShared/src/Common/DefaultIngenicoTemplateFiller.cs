/*
 * Wraps values in matching on and off markers for the formatting hooks of DefaultTemplateFiller.
 * JustifyText applies them bold first and big-char last, so bold plus big-char gives
 * "<@BigCharOn><@BoldOn>x<@BoldOff><@BigCharOff>".
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
	public class DefaultIngenicoTemplateFiller : DefaultTemplateFiller
	{
		public DefaultIngenicoTemplateFiller(string sourceTemplate = null) : base(sourceTemplate)
		{

		}

		public override string BoldText(string value)
		{
			return "<@BoldOn>" + value + "<@BoldOff>";
		}
		public override string ReverseText(string value)
		{
			return "<@ReverseOn>" + value + "<@ReverseOff>";
		}
		public override string DoubleCharText(string value)
		{
			return "<@DoubleCharOn>" + value + "<@DoubleCharOff>";
		}
		public override string BigCharText(string value)
		{
			return "<@BigCharOn>" + value + "<@BigCharOff>";
		}
	}
}
