/*
 * Represents a key and value pair of strings. The XmlElement attributes give lowercase element
 * names matching the DataMember names, so XML and data-contract output use the same key and value
 * names.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "tag")]
    public class Tag
    {
        [DataMember(Name = "key")]
        [System.Xml.Serialization.XmlElement(ElementName = "key")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string Key { get; set; }

        [DataMember(Name = "value")]
        [System.Xml.Serialization.XmlElement(ElementName = "value")]
        [Parameters(Max = "64", DefaultParam = "")]
        public string Value { get; set; }
    }
}
