/*
 * Registers one map that copies an UpdateServerConfigurationRequest onto a ServerSetting; the base
 * class receives the configuration.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    internal class ServerSettingMap : MapConfigurationBase
    {
        public ServerSettingMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Each destination member reuses its existing value instead of getting a newly created
            // one.
            CreateMap<UpdateServerConfigurationRequest, ServerSetting>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
