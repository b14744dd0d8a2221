/*
 * Registers five AutoMapper maps that all target CreateTokenWithTransIdRequestDto: from host
 * settings, application settings, the lane configuration, and the Paymetric and Omni token
 * requests. Because they share one destination, a single DTO can be assembled by mapping each
 * source into it in turn.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using LaneConfiguration = TriPos.Pipeline.Common.LaneConfiguration;

namespace TriPos.Api.Maps
{
    public class CreateTokenWithTransIdRequestDtoMap : MapConfigurationBase
    {
        public CreateTokenWithTransIdRequestDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // None of these five maps configures a member explicitly, so each one only contributes
            // members AutoMapper can match by convention.
            CreateMap<HostConfig, CreateTokenWithTransIdRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<CreatePaymetricTokenWithTransIdRequest, CreateTokenWithTransIdRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            // The Paymetric and Omni requests both feed the same DTO, so either request type can
            // populate it.
            CreateMap<CreateOmniTokenWithTransIdRequest, CreateTokenWithTransIdRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<ApplicationConfig, CreateTokenWithTransIdRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<LaneConfiguration, CreateTokenWithTransIdRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
