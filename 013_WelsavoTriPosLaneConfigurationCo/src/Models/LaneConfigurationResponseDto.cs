/*
 * Returns one lane's text-valued fields together with a status and two message strings. The fields
 * can be turned into typed settings with ToLaneConfigurationSettings.
 */
using Welsavo.TriPos.LaneConfiguration.Contracts.Enums;
using System.Runtime.Serialization;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Models
{
    public class LaneConfigurationResponseDto
    {
        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string ExceptionMessage { get; set; }

        [DataMember]
        public LaneConfigurationStatus LaneConfigStatus { get; set; }

        [DataMember]
        public LaneConfigurationFields LaneConfigFields { get; set; }
    }
}
