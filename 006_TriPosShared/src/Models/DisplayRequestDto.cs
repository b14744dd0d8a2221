/*
 * Carries text to show, both as a single string and as a list of lines.
 */
using System.Collections.Generic;

namespace TriPos.Shared.Models
{
	public class DisplayRequestDto : RequestBaseDto
	{
		public string Text { get; set; }
		public List<string> MultiLineText { get; set; }
	}
}
