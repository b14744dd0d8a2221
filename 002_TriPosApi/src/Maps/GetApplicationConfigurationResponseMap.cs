/*
 * Registers one map from ApplicationSetting to GetApplicationConfigurationResponse with no
 * member-specific rules. Every member uses UseDestinationValue, so values already on the
 * destination are reused rather than replaced.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class GetApplicationConfigurationResponseMap : MapConfigurationBase
    {
        public GetApplicationConfigurationResponseMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<ApplicationSetting, GetApplicationConfigurationResponse>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
