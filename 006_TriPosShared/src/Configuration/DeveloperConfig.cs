/*
 * Holds one developer key and secret bound from the developerKey and developerSecret XML elements;
 * shallow cloning comes from CloneShallowBase.
 */
using System.Xml.Serialization;
using TriPos.Shared.Common;

namespace TriPos.Shared.Configuration
{
    public class DeveloperConfig : CloneShallowBase<DeveloperConfig>, IConfigSection 
    {
        public DeveloperConfig()
        {
        }

        [XmlElement("developerKey")]
        public string DeveloperKey { get; set; }

        [XmlElement("developerSecret")]
        public string DeveloperSecret { get; set; }

    }
}
