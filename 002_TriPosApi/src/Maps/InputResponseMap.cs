/*
 * Registers one map in the response direction, from InputResponseDto back to InputResponse; the
 * base class takes the configuration.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class InputResponseMap : MapConfigurationBase
    {
        public InputResponseMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // With no per-member rules, each destination member reuses its existing value instead
            // of a new one.
            CreateMap<InputResponseDto, InputResponse>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
