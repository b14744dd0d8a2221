/*
 * Holds a page number; zero matches DefaultValue, so XmlSerializer omits it.
 */
using System.ComponentModel;

namespace TriPos.Hosts.Express
{
    #pragma warning disable 1591
    public class Paging
    {
        [DefaultValue(typeof(int), "0")]
        public int Page { get; set; }
    }
    #pragma warning restore 1591
}
