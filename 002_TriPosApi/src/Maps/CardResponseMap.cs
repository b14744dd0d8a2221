/*
 * Registers the AutoMapper map that turns a CardResponseDto into the service-level CardResponse.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Shared.Common;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class CardResponseMap : MapConfigurationBase
    {
        public CardResponseMap(IConfiguration configuration) : base(configuration)
        {
        }
        
        public override void RegisterDestinationMaps()
        {
            // BinAttributes is ignored, so this map never writes it and it keeps whatever value
            // the CardResponse already had. The remaining members use the destination value.
            CreateMap<CardResponseDto, CardResponse>()
                .ForMember(x => x.BinAttributes, opt => opt.Ignore())
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
