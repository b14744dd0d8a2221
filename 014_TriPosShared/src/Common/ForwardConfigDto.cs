/*
 * Binds the XML forwardMode element as a raw string. Each read converts it into
 * StoreForwardModeDto through ToEnumOrDefault, passing PerRequest as the default.
 */
using System.Xml;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Common
{
    public class ForwardConfigDto
    {
        [XmlElement("forwardMode", IsNullable = true)]
        public string ForwardModeBacking { get; set; }
        public StoreForwardModeDto ForwardMode
        {
            get
            {
                return ForwardModeBacking.ToEnumOrDefault<StoreForwardModeDto>(StoreForwardModeDto.PerRequest, true);
            }
        }
    }
}
