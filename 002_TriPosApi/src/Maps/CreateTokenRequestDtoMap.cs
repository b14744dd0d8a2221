/*
 * Registers AutoMapper maps from two token request types and three configuration types into
 * CreateTokenRequestDto. Because all five share one destination type, a single DTO can be filled
 * by mapping several of these sources into it in turn.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Pipeline.Common;

namespace TriPos.Api.Maps
{
    public class CreateTokenRequestDtoMap : MapConfigurationBase
    {
        public CreateTokenRequestDtoMap(IConfiguration configuration) : base(configuration) { }
    
        public override void RegisterDestinationMaps()
        {

            // Each map marks every member it does not configure with UseDestinationValue, which
            // keeps the destination's existing member value instead of creating a new one.
            CreateMap<CreatePaymetricTokenRequest, CreateTokenRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<CreateOmniTokenRequest, CreateTokenRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<HostConfig, CreateTokenRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<ApplicationConfig, CreateTokenRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<LaneConfiguration, CreateTokenRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }        
    }
}
