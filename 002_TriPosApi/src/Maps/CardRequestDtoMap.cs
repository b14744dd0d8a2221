/*
 * Registers a single AutoMapper map from FinancialCardRequest to CardRequestDto with no explicit
 * member rules.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class CardRequestDtoMap : MapConfigurationBase
    {
        public CardRequestDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // With no ForMember calls, every member falls under ForAllOtherMembers and is set to
            // UseDestinationValue.
            CreateMap<FinancialCardRequest, CardRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
