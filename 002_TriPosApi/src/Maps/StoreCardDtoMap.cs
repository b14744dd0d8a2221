/*
 * Registers one map from StoreCard to StoreCardDto; the constructor only hands the configuration
 * to the base class.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class StoreCardDtoMap: MapConfigurationBase
    {
        public StoreCardDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // No member has its own rule, so every one reuses its existing destination value.
            CreateMap<StoreCard, StoreCardDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

        }
    }
}
