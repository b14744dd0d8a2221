/*
 * Describes one file entry serialized as a "file" data contract, whose name, model and version
 * members must all be present on deserialization.
 */
using System.Runtime.Serialization;
using TriPos.PinPads.Common;

namespace TriPos.PinPads.Ingenico
{
    [DataContract(Name = "file")]
    public class IngenicoDiskFileDownloadItem
    {
        [DataMember(Name = "name", IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Name = "model", IsRequired = true)]
        public string Model { get; set; }

        [DataMember(Name = "version", IsRequired = true)]
        public string Version { get; set; }
    }
}
