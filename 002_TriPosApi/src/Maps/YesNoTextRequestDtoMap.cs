/*
 * Registers the AutoMapper map from SelectionRequest to YesNoTextRequestDto.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class YesNoTextRequestDtoMap : MapConfigurationBase
    {
        public YesNoTextRequestDtoMap(IConfiguration configuration) : base(configuration) { }
    
        public override void RegisterDestinationMaps()
        {
			CreateMap<SelectionRequest, YesNoTextRequestDto>()
				.ForMember(x => x.Text, opt => opt.MapFrom(src => src.Text.Replace('|', '\n')))
				.ForAllOtherMembers(opt => opt.UseDestinationValue());
        }        
    }
}
