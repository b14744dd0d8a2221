using System.Collections.Generic;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// BinTableFilename is static, so it is shared by all instances and not per tender.
    /// </summary>
    public  class TenderConfig
	{
		/// <summary>
		///     The static reference to table for BinVersion
		/// </summary>
		public static string BinTableFilename { get; set; }

		public List<string> CardLogos { get; set; }

		public List<string> Prefixes { get; set; }
	}
}
