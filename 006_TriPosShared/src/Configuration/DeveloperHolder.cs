/*
 * Gathers each repeated developer XML element into a list that starts empty instead of null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    public class DeveloperHolder
    {
        public DeveloperHolder()
        {
            DeveloperConfigs = new List<DeveloperConfig>();
        }


        [XmlElement("developer")]
        public List<DeveloperConfig> DeveloperConfigs { get; set; }


    }
}
