/*
 * Registers one map that builds an UpdateServerConfigurationResponse from a ServerSetting, the
 * reverse direction of the request map onto ServerSetting.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    internal class UpdateServerConfigurationResponseMap : MapConfigurationBase
    {
        public UpdateServerConfigurationResponseMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Every destination member reuses its existing value instead of a newly created one.
            CreateMap<ServerSetting, UpdateServerConfigurationResponse>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
