/*
 * Registers one map from InputRequest to InputRequestDto; the constructor passes the configuration
 * to the base class, and this class only adds the map.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class InputRequestDtoMap : MapConfigurationBase
    {
        public InputRequestDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Every member has the same setting: it reuses its existing destination value instead
            // of a newly created one.
            CreateMap<InputRequest, InputRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
