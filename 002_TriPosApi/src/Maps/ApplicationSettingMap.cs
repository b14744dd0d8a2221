/*
 * Registers a map that copies an UpdateApplicationConfigurationRequest onto an ApplicationSetting;
 * the configuration goes to the base class, and this class only adds the map.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    public class ApplicationSettingMap : MapConfigurationBase
    {
        public ApplicationSettingMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Every destination member is left to reuse its existing value instead of getting a
            // newly created one.
            CreateMap<UpdateApplicationConfigurationRequest, ApplicationSetting>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
