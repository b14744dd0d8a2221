/*
 * Maps the Healthcare model onto HealthcareDto by member-name convention only. Every member is
 * marked UseDestinationValue, so existing destination values or instances are reused.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class HealthcareDtoMap : MapConfigurationBase
    {
        public HealthcareDtoMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<Healthcare, HealthcareDto>()
            .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
