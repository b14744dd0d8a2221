/*
 * Pairs a lane's identifiers with its text-valued configuration fields. RequestId is a Guid here,
 * while LaneIdentifierDto keeps it as a string.
 */
using System.Runtime.Serialization;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Models
{
    public class LaneConfigurationRequestDto
    {
        [DataMember]
        public int LaneId { get; set; }

        [DataMember]
        public System.Guid RequestId { get; set; }

        [DataMember]
        public string AcceptorId { get; set; }

        [DataMember]
        public string AccountId { get; set; }

        [DataMember]
        public LaneConfigurationFields LaneConfigFields { get; set; }
    }
}
