/*
 * Returns configurations for many lanes in one response, each as text-valued fields, alongside the
 * same status and message fields as the single-lane response.
 */
using Welsavo.TriPos.LaneConfiguration.Contracts.Enums;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Welsavo.TriPos.LaneConfiguration.Contracts.Models
{
    public class LaneConfigurationsAllResponseDto
    {
        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string ExceptionMessage { get; set; }

        [DataMember]
        public LaneConfigurationStatus LaneConfigStatus { get; set; }

        [DataMember]
        public Dictionary<int, LaneConfigurationFields> LaneConfigurations { get; set; }
    }
}
