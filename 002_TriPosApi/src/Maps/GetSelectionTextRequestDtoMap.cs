/*
 * Registers one map that turns a SelectionRequest into a GetSelectionTextRequestDto; the base
 * class receives the configuration, and this class only supplies the map.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class GetSelectionTextRequestDtoMap : MapConfigurationBase
    {
        public GetSelectionTextRequestDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // No member has its own rule, so each one reuses its existing destination value
            // instead of a new one.
            CreateMap<SelectionRequest, GetSelectionTextRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
