/*
 * BinTableFilename is static, so one value is shared by every TenderConfig rather than stored per
 * instance.
 */
using System.Collections.Generic;

namespace TriPos.Shared.Configuration
{
    public class TenderConfig
    {
        public static string BinTableFilename { get; set; }
        public List<string> CardLogos { get; set; }
        public List<string> Prefixes { get; set; }
    }
}
