/*
 * Registers the AutoMapper map from an ApplicationSetting onto
 * UpdateApplicationConfigurationResponse, the only map this profile defines.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    public class UpdateApplicationConfigurationResponseMap : MapConfigurationBase
    {
        public UpdateApplicationConfigurationResponseMap(IConfiguration configuration) : base(configuration) { }

        public override void RegisterDestinationMaps()
        {
            // Every member falls under UseDestinationValue, because no member has its own rule.
            CreateMap<ApplicationSetting, UpdateApplicationConfigurationResponse>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

        }
    }
}
