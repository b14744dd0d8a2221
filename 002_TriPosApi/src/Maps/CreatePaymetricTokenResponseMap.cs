/*
 * Registers the AutoMapper map from CreateTokenResponseDto to CreatePaymetricTokenResponse,
 * following the same pattern as the card response map.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Shared.Common;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class CreatePaymetricTokenResponseMap : MapConfigurationBase
    {
        public CreatePaymetricTokenResponseMap(IConfiguration configuration) : base(configuration)
        {
        }
        
        public override void RegisterDestinationMaps()
        {
            // Ignore excludes BinAttributes, so the response keeps its own value for it. Every
            // other member uses the destination value rather than a fresh instance.
            CreateMap<CreateTokenResponseDto, CreatePaymetricTokenResponse>()
                .ForMember(x => x.BinAttributes, opt => opt.Ignore())
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
